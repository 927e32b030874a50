/*
 * Code-behind for the text module editor: it adds the extended context menu to the text and info
 * boxes, focuses the packet box once loaded, and sends a double-clicked placeholder to the view
 * model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Jalbebex.Ttg.Engine;
using Jalbebex.Ttg.Engine.Extensions;

namespace Jalbebex.Ttg.Views
{
	/// <summary>
	/// Interaction logic for TextModuleView.xaml
	/// </summary>
	public partial class TextModuleView : UserControl
	{
		public TextModuleView()
		{
			InitializeComponent();
			TextTextBox.AssignExtendedContextMenu();
			InfoTextBox.AssignExtendedContextMenu();
			this.Loaded += (s, e) => PacketTextBox.Focus();
		}

		private void PlaceholderListBoxMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// The dynamic DataContext resolves InsertPlaceholderCommand only at runtime.
			dynamic viewModel = DataContext;
			if (viewModel != null)
			{
				ICommand command = viewModel.InsertPlaceholderCommand;
				// The command gets the selected placeholder and the target TextBox together in one
				// tuple.
				var tuple = new Tuple<string, System.Windows.Controls.TextBox>((string)PlaceholderListBox.SelectedItem, TextTextBox);
				command.Execute(tuple);
			}
		}
	}
}
