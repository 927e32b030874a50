// Stand-in for DevExpress.XtraScheduler.Reporting (DevExpress.XtraScheduler.v18.2.Reporting): a report of scheduler data.
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraScheduler.Reporting
{
    public class XtraSchedulerReport : XtraReport
    {
    }
}
