using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;
using System;
using System.Windows.Input;

namespace Jalbebex.Ttg.Engine.UI.ViewModels
{
	/// <summary>
	/// Stellt die Benutzeroberfläche zum Auswählen eines Eintrags dar.
	/// </summary>
	public sealed class ListBoxViewModel<T> : ViewModelBase
		where T : class
	{
		/// <summary>
		/// Ruft die darzustellende Bezeichnung zum Listenfeld ab.
		/// </summary>
		public string Label { get; private set; }

		/// <summary>
		/// Ruft die Auswahlmöglichkeiten ab.
		/// </summary>
		public T[] Entries { get; private set; }

		/// <summary>
		/// Ruft die Vorschau zum jetzt gewählten Eintrag ab.
		/// </summary>
		public string PreviewText { get; private set; }

		/// <summary>
		/// Zeichnet den ausgewählten Eintrag auf.
		/// </summary>
		private T selectedEntry;

		/// <summary>
		/// Ruft den ausgewählten Eintrag ab oder legt diesen fest.
		/// </summary>
		public T SelectedEntry
		{
			get { return selectedEntry; }
			[NotNull]
			set { selectedEntry = value; }
		}

		/// <summary>
		/// Stellt einen Befehl bereit, der die Übernahme der Auswahl auslöst.
		/// </summary>
		private ICommand requestProceedCommand;

		/// <summary>
		/// Ruft einen Befehl ab, der die Übernahme der Auswahl auslöst.
		/// </summary>
		public ICommand RequestProceedCommand
		{
			// Raised without checking SelectedEntry. Subscribers must handle a null selection.
			get { return requestProceedCommand ?? (requestProceedCommand = new RelayCommand(p => RaiseRequestProceed())); }
		}

		/// <summary>
		/// Initialisiert eine neue Instanz der
		/// <see cref="ListBoxViewModel{T}"/> Klasse.
		/// </summary>
		public ListBoxViewModel([NotNull] string title,
			string label, [NotNull] T[] entries,
			string previewText = null)
		{
			Release.Validate<ArgumentNullException>(title != null);
			// An empty array is accepted. Then nothing can be selected and the selection error
			// persists.
			Release.Validate<ArgumentNullException>(entries != null);

			Title = title;
			Label = label;
			// The caller's array is stored by reference. Later changes to it show up in Entries.
			Entries = entries;
			PreviewText = previewText;
		}

		/// <summary>
		/// Prüft den Wert der angegebenen Eigenschaft.
		/// </summary>
		/// <param name="propertyName"></param>
		protected override string ValidateProperty(string propertyName)
		{
			switch (propertyName)
			{
				case nameof(SelectedEntry):
					// The class constraint on T lets null stand for "nothing selected".
					if (SelectedEntry == null)
						return "Ein Eintrag muss ausgewählt werden.";

					break;
			}

			return null;
		}

		/// <summary>
		/// Tritt ein, wenn die Übernahme der Auswahl angefordert wird.
		/// </summary>
		public event EventHandler RequestProceed;

		/// <summary>
		/// Löst das Ereignis <see cref="RequestProceed"/> aus.
		/// </summary>
		private void RaiseRequestProceed()
		{
			// Without subscribers nothing happens.
			RequestProceed?.Invoke(this, EventArgs.Empty);
		}
	}
}
