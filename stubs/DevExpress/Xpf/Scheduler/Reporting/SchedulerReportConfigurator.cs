// Stand-in for DevExpress.Xpf.Scheduler.Reporting (DevExpress.Xpf.Scheduler.v18.2): plain state, no rendering.
namespace DevExpress.Xpf.Scheduler.Reporting
{
    public class SchedulerReportConfigurator
    {
    }
}
