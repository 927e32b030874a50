namespace Jalbebex.Ttg.Framework
{
	/// <summary>
	/// Die Art eines Eintrags eines Ankreuzzeugnisses; der Name steht vor "_Table_" im Namen seiner Tabelle.
	/// </summary>
	public enum CheckedReportEntryType
	{
		/// <summary>
		/// Load parses these names case-sensitively from saved table names, so renaming a member
		/// makes those tables unreadable.
		/// </summary>
		Title,
		Subtitle,
		Sentence,
		Text,
		SubjectTitle,
		SubjectText,
		Space,
		PageBreak
	}
}
