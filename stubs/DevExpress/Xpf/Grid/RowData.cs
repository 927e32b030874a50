// Stand-in for DevExpress.Xpf.Grid (DevExpress.Xpf.Grid.v18.2): the data of one row and the element that shows it.
using System.Windows;

namespace DevExpress.Xpf.Grid
{
    public class RowData : DependencyObject
    {
        public RowData(DataTreeBuilder treeBuilder, bool updateOnlyData, bool updateSelectionState, bool updateIfRowsEqual)
        {
            View = treeBuilder.View;
        }

        public GridViewBase View { get; }

        public object Row { get; set; }

        protected virtual FrameworkElement CreateRowElement()
        {
            return new RowControl(this);
        }
    }
}
