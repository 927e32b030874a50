namespace Jalbebex.Ttg.Noon
{
	/// <summary>
	/// Die fünf Farbgruppen, in die Empfänger eingeteilt werden können.
	/// </summary>
	public enum RecipientFolderGroup
	{
		Group_1,
		Group_2,
		Group_3,
		Group_4,
		Group_5
	}
}
