// Stand-in for DevExpress.Xpf.Scheduler.Drawing (DevExpress.Xpf.Scheduler.v18.2): plain state, no rendering.
namespace DevExpress.Xpf.Scheduler.Drawing
{
    public class AssignableCollection<T> : System.Collections.ObjectModel.Collection<T>
    {
    }
}
