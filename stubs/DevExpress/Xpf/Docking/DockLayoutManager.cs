// Stand-in for DevExpress.Xpf.Docking.DockLayoutManager (DevExpress.Xpf.Docking.v18.2): hosts the root layout group of a view.
using System.Windows.Controls;

namespace DevExpress.Xpf.Docking
{
    public class DockLayoutManager : ContentControl
    {
    }
}
