// Stand-in for DevExpress.Xpf.Grid (DevExpress.Xpf.Grid.v18.2): asks whether a cell editor may open.
using System.Windows;

namespace DevExpress.Xpf.Grid
{
    public delegate void ShowingEditorEventHandler(object sender, ShowingEditorEventArgs e);

    public class ShowingEditorEventArgs : RoutedEventArgs
    {
        public ShowingEditorEventArgs(GridColumn column, int rowHandle)
        {
            Column = column;
            RowHandle = rowHandle;
        }

        public GridColumn Column { get; }

        public int RowHandle { get; }

        public bool Cancel { get; set; }

        public object Row { get; set; }
    }
}
