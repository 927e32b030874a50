// Stand-in for DevExpress.Xpf.Scheduler (DevExpress.Xpf.Scheduler.v18.2): plain state, no rendering.
namespace DevExpress.Xpf.Scheduler
{
    public class SchedulerControl : System.Windows.Controls.Control
    {
    }
}
