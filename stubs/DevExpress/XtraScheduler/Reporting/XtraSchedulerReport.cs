// Stand-in for DevExpress.XtraScheduler.Reporting (DevExpress.XtraScheduler.v18.2.Reporting): plain state, no rendering.
namespace DevExpress.XtraScheduler.Reporting
{
    public class XtraSchedulerReport : DevExpress.XtraReports.UI.XtraReport
    {
    }
}
