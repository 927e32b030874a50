// Stand-in for DevExpress.Xpf.Grid (DevExpress.Xpf.Grid.v18.2): the band layout of a view.
using System.Windows;

namespace DevExpress.Xpf.Grid
{
    public abstract class BandsLayoutBase : DependencyObject
    {
    }
}
