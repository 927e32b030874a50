// Stand-in for DevExpress.Xpf.Grid (DevExpress.Xpf.Grid.v18.2): the lightweight element of one cell.
namespace DevExpress.Xpf.Grid
{
    public class LightweightCellEditor : CellEditorBase
    {
        public LightweightCellEditor(CellsControl cellsControl)
        {
            CellsControl = cellsControl;
        }

        public CellsControl CellsControl { get; }
    }
}
