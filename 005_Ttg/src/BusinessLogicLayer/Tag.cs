/*
 * Holds three fixed tag strings as shared read-only static fields.
 */
namespace Jalbebex.Ttg.BusinessLogicLayer
{
	public static class Tag
	{
		public static readonly string Inclusion = "RIK";
		public static readonly string RecordReport = "BZ";
		public static readonly string MentalProcess = "GE";
	}
}
