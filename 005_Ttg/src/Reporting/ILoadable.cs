namespace Jalbebex.Ttg.Reporting
{
	/// <summary>
	/// Eine Vorlage, die aus einer Datei geladen und dorthin gespeichert wird.
	/// </summary>
	public interface ILoadable
	{
		string Path { get; }

		bool IsLoaded { get; }

		/// <summary>
		/// Reads the layout from Path; CopyTemplateToBand loads every ILoadable template before
		/// copying it.
		/// </summary>
		void Load();

		void Save();
	}
}
