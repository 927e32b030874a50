// Stand-in for DevExpress.Xpf.Grid (DevExpress.Xpf.Grid.v18.2): the default element of a row.
using System.Windows.Controls;

namespace DevExpress.Xpf.Grid
{
    public class GridRow : ContentControl
    {
    }
}
