// Stand-in for DevExpress.Xpf.Scheduler.Drawing (DevExpress.Xpf.Scheduler.v18.2): a list of items.
using System.Collections.ObjectModel;

namespace DevExpress.Xpf.Scheduler.Drawing
{
    public class AssignableCollection<T> : Collection<T>
    {
    }
}
