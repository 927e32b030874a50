// Stand-in for DevExpress.Xpf.Grid (DevExpress.Xpf.Grid.v18.2): tells which row got the focus.
using System.Windows;

namespace DevExpress.Xpf.Grid
{
    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

    public class FocusedRowChangedEventArgs : RoutedEventArgs
    {
        public FocusedRowChangedEventArgs(object oldRow, object newRow)
        {
            OldRow = oldRow;
            NewRow = newRow;
        }

        public object OldRow { get; }

        public object NewRow { get; }
    }
}
