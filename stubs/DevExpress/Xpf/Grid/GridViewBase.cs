// Stand-in for DevExpress.Xpf.Grid (DevExpress.Xpf.Grid.v18.2): the view of a grid.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Grid
{
    public abstract class GridViewBase : Control
    {
        public static readonly DependencyProperty VisibleColumnsProperty =
            DependencyProperty.Register("VisibleColumns", typeof(object), typeof(GridViewBase));

        public GridControl Grid { get; internal set; }

        public void CloseEditor()
        {
        }
    }
}
