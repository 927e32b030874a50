// Stand-in for DevExpress.Xpf.Grid (DevExpress.Xpf.Grid.v18.2): a band of columns.
using System.Windows;

namespace DevExpress.Xpf.Grid
{
    public abstract class BandBase : DependencyObject
    {
    }
}
