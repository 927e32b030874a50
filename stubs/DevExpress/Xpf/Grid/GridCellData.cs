// Stand-in for DevExpress.Xpf.Grid (DevExpress.Xpf.Grid.v18.2): the data of one cell.
namespace DevExpress.Xpf.Grid
{
    public class GridCellData : GridColumnData
    {
        public GridCellData(RowData rowData)
        {
            RowData = rowData;
        }

        public RowData RowData { get; }
    }
}
