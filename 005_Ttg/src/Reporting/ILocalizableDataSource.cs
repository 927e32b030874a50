namespace Jalbebex.Ttg.Reporting
{
	/// <summary>
	/// Eine Datenquelle, die ihre Feldnamen im Designer übersetzt anzeigt; beim Speichern wird die Übersetzung ausgeschaltet.
	/// </summary>
	public interface ILocalizableDataSource
	{
		void EnableLocalization();

		/// <summary>
		/// Called before a designer save; EnableLocalization restores translated names afterwards.
		/// </summary>
		void DisableLocalization();
	}
}
