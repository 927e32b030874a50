// Stand-in for DevExpress.Xpf.Grid (DevExpress.Xpf.Grid.v18.2): the data of a column in one row.
using System.Windows;

namespace DevExpress.Xpf.Grid
{
    public class GridColumnData : DependencyObject
    {
        public GridColumn Column { get; set; }

        public object Value { get; set; }
    }
}
