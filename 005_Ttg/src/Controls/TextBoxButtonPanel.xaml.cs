/*
 * A user control with two commands: one clears the text box assigned through TargetTextBox, and
 * one launches CharMap.exe from the 32-bit system folder. The control is its own DataContext, so
 * its XAML binds directly to the command properties. Each command is created on first access and
 * reused afterwards.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Text.Resources;

namespace Jalbebex.Ttg.Controls
{
	/// <summary>
	/// Interaction logic for TextBoxButtonPanel.xaml
	/// </summary>
	public partial class TextBoxButtonPanel : UserControl
	{
		public static readonly DependencyProperty TargetTextBoxProperty = DependencyProperty.Register(
			"TargetTextBox", typeof(TextBox), typeof(TextBoxButtonPanel));

		private ICommand deleteAllTextCommand;
		private ICommand showCharMapCommand;

		public TextBoxButtonPanel()
		{
			InitializeComponent();
			// Setting the DataContext to the control replaces any inherited one, so outside data
			// must reach the control through its dependency property.
			DataContext = this;
		}

		public TextBox TargetTextBox
		{
			get { return (TextBox) GetValue(TargetTextBoxProperty); }
			set { SetValue(TargetTextBoxProperty, value); }
		}

		public ICommand DeleteAllTextCommand
		{
			// CanDeleteAllText serves as the CanExecute check, which keeps the command disabled
			// when DeleteAllText would have no text box to clear.
			get { return deleteAllTextCommand ?? (deleteAllTextCommand = new RelayCommand(DeleteAllText, CanDeleteAllText)); }
		}

		public ICommand ShowCharMapCommand
		{
			get { return showCharMapCommand ?? (showCharMapCommand = new RelayCommand(ShowCharMap)); }
		}

		private void DeleteAllText(object parameter)
		{
			TargetTextBox.Clear();
			TargetTextBox.Focus();
		}

		private bool CanDeleteAllText(object parameter)
		{
			// The command is disabled when there is no target or the target's text is null or
			// empty.
			return TargetTextBox != null && !string.IsNullOrEmpty(TargetTextBox.Text);
		}

		private void ShowCharMap(object parameter)
		{
			string result = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.SystemX86), "CharMap.exe");

			// Each of the two caught exception types shows its own error dialog; any other
			// exception propagates to the caller.
			try
			{
				Process.Start(result);
			}
			catch (FileNotFoundException ex)
			{
				Dialog.ShowError("Die Zeichentabelle wurde nicht gefunden", "Bitte vergewissern Sie sich, dass die Zeichentabelle installiert ist und versuchen Sie es anschließend erneut."
					, ex);
			}
			catch (Win32Exception ex)
			{
				Dialog.ShowError("Die Zeichentabelle konnte nicht geöffnet werden", Strings.ErrorRetry, ex);
			}
		}
	}
}
