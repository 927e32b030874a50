// Stand-in for DevExpress.Xpf.Grid (DevExpress.Xpf.Grid.v18.2): tells which cell value was changed.
using System.Windows;

namespace DevExpress.Xpf.Grid
{
    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class CellValueChangedEventArgs : RoutedEventArgs
    {
        public CellValueChangedEventArgs(object row, GridColumn column, object value)
        {
            Row = row;
            Column = column;
            Value = value;
        }

        public object Row { get; }

        public GridColumn Column { get; }

        public object Value { get; }

        public object OldValue { get; set; }
    }
}
