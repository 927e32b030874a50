/*
 * Two report kinds: List (0) and Label (1).
 */
namespace Jalbebex.Ttg.Reporting
{
	public enum ReportType
	{
		List,
		Label
	}
}
