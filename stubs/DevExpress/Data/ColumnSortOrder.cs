// Stand-in for DevExpress.Data (DevExpress.Data.v18.2): the sort order of a column.
namespace DevExpress.Data
{
    public enum ColumnSortOrder
    {
        None,
        Ascending,
        Descending
    }
}
