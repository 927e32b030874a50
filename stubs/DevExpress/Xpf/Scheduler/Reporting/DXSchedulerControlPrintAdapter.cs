// Stand-in for DevExpress.Xpf.Scheduler.Reporting (DevExpress.Xpf.Scheduler.v18.2): hands a scheduler's data to a report.
namespace DevExpress.Xpf.Scheduler.Reporting
{
    public class DXSchedulerControlPrintAdapter
    {
        public SchedulerControl SchedulerControl { get; set; }
    }
}
