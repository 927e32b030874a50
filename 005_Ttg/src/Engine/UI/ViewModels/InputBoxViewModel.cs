using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;
using System;
using System.Windows.Input;

namespace Jalbebex.Ttg.Engine.UI.ViewModels
{
	/// <summary>
	/// Stellt die Benutzeroberfläche für die Abfrage eines Texts von einem
	/// Benutzer dar.
	/// </summary>
	public sealed class InputBoxViewModel : ViewModelBase
	{
		/// <summary>
		/// Ruft die darzustellende Bezeichnung zum Textfeld ab.
		/// </summary>
		public string Label { get; private set; }

		/// <summary>
		/// Enthält den einzugebenden bzw. vom Benutzer eingegebenen Text.
		/// </summary>
		private string inputText;

		/// <summary>
		/// Ruft den einzugebenden bzw. vom Benutzer eingegebenen Text ab oder
		/// legt diesen fest.
		/// </summary>
		public string InputText
		{
			get { return inputText; }
			[NotNull]
			set { inputText = value; }
		}

		/// <summary>
		/// Stellt den Befehl zum Schließen dieses View-Models bereit.
		/// </summary>
		private ICommand closeCommand;

		/// <summary>
		/// Ruft an Befehl ab, mit dem dieses View-Model geschlossen wird.
		/// </summary>
		public ICommand CloseCommand
		{
			get { return closeCommand ?? (closeCommand = new RelayCommand(Close, CanClose)); }
		}

		/// <summary>
		/// Initialisiert eine neue Instanz der
		/// <see cref="InputBoxViewModel"/> Klasse.
		/// </summary>
		public InputBoxViewModel([NotNull] string title, string label)
		{
			Release.Validate<ArgumentNullException>(title != null);

			Title = title;
			// The label may be null; only the title is required.
			Label = label;
		}

		/// <summary>
		/// Prüft den Wert der angegebenen Eigenschaft.
		/// </summary>
		/// <param name="propertyName"></param>
		protected override string ValidateProperty(string propertyName)
		{
			switch (propertyName)
			{
				case nameof(InputText):
					// Only null or empty input is rejected. A text of spaces passes.
					if (string.IsNullOrEmpty(InputText))
						return "Die Eingabe darf nicht leer sein.";

					break;
			}

			return null;
		}

		/// <summary>
		/// Schließt dieses View-Model, wenn eine angegeben Befehlstaste gedrückt
		/// wurde.
		/// </summary>
		/// <param name="parameter"></param>
		private void Close(object parameter)
		{
			// The cast relies on CanClose, which enables the command only for KeyEventArgs. Keys
			// other than Return are ignored.
			if (((System.Windows.Input.KeyEventArgs)parameter).Key == System.Windows.Input.Key.Return)
			{
				RaiseRequestClose();
			}
		}

		/// <summary>
		/// Ruft einen Wert ab, der anzeigt, ob dieses View-Model über eine
		/// angegeben Befehlstaste geschlossen werden kann.
		/// </summary>
		/// <param name="parameter"></param>
		private bool CanClose(object parameter)
		{
			// Closing by key is blocked while Error is non-empty. A null Error counts as valid.
			return parameter is System.Windows.Input.KeyEventArgs && string.IsNullOrEmpty(Error);
		}
	}
}
