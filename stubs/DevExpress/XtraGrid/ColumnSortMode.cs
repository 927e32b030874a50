// Stand-in for DevExpress.XtraGrid (DevExpress.Data.v18.2): how a column is sorted.
namespace DevExpress.XtraGrid
{
    public enum ColumnSortMode
    {
        Default,
        Value,
        DisplayText,
        Custom
    }
}
