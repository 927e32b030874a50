// Stand-in for DevExpress.XtraScheduler (DevExpress.XtraScheduler.v18.2.Core): plain state, no rendering.
namespace DevExpress.XtraScheduler
{
    public class TimeInterval
    {
    }
}
