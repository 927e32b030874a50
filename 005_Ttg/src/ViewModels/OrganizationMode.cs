namespace Jalbebex.Ttg.ViewModels
{
	/// <summary>
	/// Art, wie Textbausteine in ein anderes Paket oder eine andere Kategorie gebracht werden.
	/// </summary>
	public enum OrganizationMode
	{
		/// <summary>
		/// Move is the first member, so it is the value 0 and the default of an unset field of this
		/// type.
		/// </summary>
		Move,
		Copy
	}
}
