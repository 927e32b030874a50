namespace Jalbebex.Ttg.Framework
{
	/// <summary>
	/// Wie die Legende eines Ankreuzzeugnisses im Berichtsfuß steht (im Tag ihres Feldes gespeichert).
	/// </summary>
	public enum CheckedReportLegendStyle
	{
		/// <summary>
		/// Saved as its name string; Load parses it case-sensitively and falls back to None.
		/// </summary>
		None,
		Text,
		Table
	}
}
