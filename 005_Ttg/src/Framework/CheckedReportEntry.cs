/*
 * Holds one report phrase with its check mark count and one CheckMarkText per check mark, and
 * notifies bindings when its text, count or rotation changes. The count drives the text list: the
 * constructor and the CheckMarkCount setter both call UpdateCheckMarkTexts. That method pads or
 * trims the private collection, and callers see it only through a read-only wrapper. A command
 * inserts the selection placeholder into a bound text box.
 */
using System;
using Jalbebex.Ttg.Engine.UI;
using System.ComponentModel;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Jalbebex.Ttg.Extensions;
using System.Linq;

namespace Jalbebex.Ttg.Framework
{
	/// <summary>
	/// Represents a phrase that can be printed on checked reports.
	/// </summary>
	public sealed class CheckedReportEntry : INotifyPropertyChanged
	{
		#region Fields (5)

		private string text;
		private int checkMarkCount;
		/// <summary>
		/// This is the owned list behind CheckMarkTexts; after construction only
		/// UpdateCheckMarkTexts changes its contents.
		/// </summary>
		private readonly ObservableCollection<CheckMarkText> checkMarkTexts;
		private bool isRotated;
		private ICommand insertPlaceholderCommand;

		#endregion Fields

		#region Constructors (2)

		public CheckedReportEntry(Guid id, string text, int checkMarkCount, CheckMarkText[] checkMarkTexts, CheckedReportEntryType type, bool isRotated)
		{
			// An empty id is rejected, so the id-less constructor supplies a fresh Guid.
			Engine.Diagnostics.Release.Validate<System.ArgumentException>(id != Guid.Empty);
			Engine.Diagnostics.Release.Validate<System.ArgumentNullException>(text != null);
			Engine.Diagnostics.Release.Validate<System.ArgumentOutOfRangeException>(checkMarkCount >= 0);
			Engine.Diagnostics.Release.Validate<System.ComponentModel.InvalidEnumArgumentException>(Enum.IsDefined(typeof(CheckedReportEntryType), type));
			Id = id;
			Text = text;
			this.checkMarkCount = checkMarkCount;
			Type = type;
			IsRotated = isRotated;
			// The array is copied into this field before UpdateCheckMarkTexts runs, because that
			// method reads the field; the read-only wrapper is created last.
			this.checkMarkTexts = new ObservableCollection<CheckMarkText>(checkMarkTexts);
			UpdateCheckMarkTexts();
			CheckMarkTexts = new ReadOnlyObservableCollection<CheckMarkText>(this.checkMarkTexts);
		}

		public CheckedReportEntry(string text, int checkMarkCount, CheckMarkText[] checkMarkTexts, CheckedReportEntryType type, bool isRotated)
			: this(Guid.NewGuid(), text, checkMarkCount, checkMarkTexts, type, isRotated)
		{
			Engine.Diagnostics.Release.Validate<System.ArgumentNullException>(text != null);
			Engine.Diagnostics.Release.Validate<System.ArgumentOutOfRangeException>(checkMarkCount >= 0);
			Engine.Diagnostics.Release.Validate<System.ComponentModel.InvalidEnumArgumentException>(Enum.IsDefined(typeof(CheckedReportEntryType), type));
		}

		#endregion Constructors

		#region Events (1)

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion Events

		#region Properties (7)

		public ReadOnlyObservableCollection<CheckMarkText> CheckMarkTexts { get; private set; }

		public int CheckMarkCount
		{
			get
			{
				return checkMarkCount;
			}

			set
			{
				// Only a real change raises the event and resizes the text list.
				if (checkMarkCount != value)
				{
					checkMarkCount = value;
					RaisePropertyChanged("CheckMarkCount");
					UpdateCheckMarkTexts();
				}
			}
		}

		public Guid Id { get; private set; }

		public ICommand InsertPlaceholderCommand
		{
			get
			{
				// The command is created on first access and reused afterwards.
				return insertPlaceholderCommand ?? (insertPlaceholderCommand = new RelayCommand(InsertPlaceholder));
			}
		}

		public bool IsRotated
		{
			get
			{
				return isRotated;
			}

			private set
			{
				if (isRotated != value)
				{
					isRotated = value;
					RaisePropertyChanged("IsRotated");
				}
			}
		}

		public string Text
		{
			get
			{
				return text;
			}

			set
			{
				Engine.Diagnostics.Release.Validate<System.ArgumentNullException>(value != null);
				if (text != value)
				{
					text = value;
					RaisePropertyChanged("Text");
				}
			}
		}

		public CheckedReportEntryType Type { get; private set; }

		#endregion Properties

		#region Methods (3)

		// Private methods (3) 

		/// <summary>
		/// Inserts the selection placeholder at the current caret position of the given text box.
		/// </summary>
		private void InsertPlaceholder(object parameter)
		{
			var textBox = parameter as System.Windows.Controls.TextBox;
			if (textBox != null)
			{
				int index = textBox.SelectionStart;
				string placeholder = "[Auswahl]";
				// A leading space is added when the character before the caret is not whitespace;
				// for text "abc" with the caret at 3 this gives " [Auswahl]".
				if (index > 0 && !char.IsWhiteSpace(textBox.Text[index - 1]))
					placeholder = " " + placeholder;
				// A trailing space is added when a non-whitespace character follows the caret; at
				// the end of the text there is none, as in the example above.
				if (index <= textBox.Text.Length - 1 && !char.IsWhiteSpace(textBox.Text[index]))
					placeholder += " ";
				textBox.SelectedText = placeholder;
				// Setting SelectedText leaves the inserted text selected, so its length is used to
				// move the caret just past it.
				int length = textBox.SelectionLength;
				textBox.SelectionLength = 0;
				textBox.SelectionStart += length;
			}
		}

		/// <summary>
		/// Updates the list of check mark texts.
		/// </summary>
		private void UpdateCheckMarkTexts()
		{
			// Pads or trims the list so its length equals checkMarkCount. With two texts and a
			// count of four, two new empty texts with Index 3 and 4 are added, so new indices
			// count from one.
			if (checkMarkTexts.Count < checkMarkCount)
			{
				var list = new System.Collections.Generic.List<CheckMarkText>(checkMarkTexts);
				for (int i = checkMarkTexts.Count; i < checkMarkCount; i++)
				{
					list.Add(i < checkMarkTexts.Count ? checkMarkTexts[i] : new CheckMarkText(string.Empty, null, i + 1));
				}
				checkMarkTexts.Fill(list.ToArray());
			}
			else if (checkMarkTexts.Count > checkMarkCount)
			{
				// Keeps the first checkMarkCount texts and drops the rest together with their text
				// and width.
				checkMarkTexts.Fill(checkMarkTexts.Take(checkMarkCount).ToArray());
			}
		}

		private void RaisePropertyChanged(string propertyName)
		{
			var eventHandler = PropertyChanged;
			if (eventHandler != null)
			{
				var e = new PropertyChangedEventArgs(propertyName);
				eventHandler(this, e);
			}
		}

		#endregion Methods
	}
}
