using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;
using System;

namespace Jalbebex.Ttg.Engine.UI.ViewModels
{
	/// <summary>
	/// Stellt die Benutzeroberfläche für das Anzeigen einer Meldung bereit.
	/// </summary>
	public sealed class MessageViewModel : ViewModelBase
	{
		/// <summary>
		/// Enthält die anzuzeigende Fehlermeldung.
		/// </summary>
		public string Text { get; private set; }

		/// <summary>
		/// Initialisiert eine neue Instanz der
		/// <see cref="MessageViewModel"/> Klasse.
		/// </summary>
		public MessageViewModel([NotNull] string title, string text)
		{
			// Only the title is required. The text may be null.
			Release.Validate<ArgumentNullException>(title != null);

			Title = title;
			Text = text;
		}
	}
}
