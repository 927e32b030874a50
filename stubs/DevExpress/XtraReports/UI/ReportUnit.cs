// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): the measure unit of a report.
namespace DevExpress.XtraReports.UI
{
    public enum ReportUnit
    {
        HundredthsOfAnInch,
        TenthsOfAMillimeter,
        Pixels
    }
}
