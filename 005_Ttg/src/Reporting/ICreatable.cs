namespace Jalbebex.Ttg.Reporting
{
	/// <summary>
	/// Eine Vorlage oder ein Bericht, der seinen Inhalt selbst erzeugt.
	/// </summary>
	public interface ICreatable
	{
		bool IsCreated { get; }

		void Create();
	}
}
