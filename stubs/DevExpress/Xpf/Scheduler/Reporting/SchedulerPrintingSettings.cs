// Stand-in for DevExpress.Xpf.Scheduler.Reporting (DevExpress.Xpf.Scheduler.v18.2): the report, adapter and template of a scheduler printout.
using DevExpress.XtraReports.UI;

namespace DevExpress.Xpf.Scheduler.Reporting
{
    public class SchedulerPrintingSettings
    {
        public XtraReport ReportInstance { get; set; }

        public DXSchedulerControlPrintAdapter SchedulerPrintAdapter { get; set; }

        public string ReportTemplatePath { get; set; }
    }
}
