// Stand-in for DevExpress.Xpf.PivotGrid (DevExpress.Xpf.PivotGrid.v18.2): the kind of an item handed to a chart.
namespace DevExpress.Xpf.PivotGrid
{
    public enum PivotChartItemType
    {
        RowItem,
        ColumnItem,
        CellItem
    }
}
