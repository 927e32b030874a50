// Stand-in for DevExpress.Xpf.Docking.LayoutGroup (DevExpress.Xpf.Docking.v18.2): panes side by side or one above the other.
using System.Windows.Controls;

namespace DevExpress.Xpf.Docking
{
    public class LayoutGroup : StackPanel
    {
    }
}
