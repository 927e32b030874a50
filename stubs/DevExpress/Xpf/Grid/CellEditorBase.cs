// Stand-in for DevExpress.Xpf.Grid (DevExpress.Xpf.Grid.v18.2): the element of one cell.
using System.Windows.Controls;

namespace DevExpress.Xpf.Grid
{
    public class CellEditorBase : Control
    {
        public RowData RowData { get; set; }
    }
}
