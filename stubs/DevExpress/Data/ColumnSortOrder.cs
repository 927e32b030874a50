// Stand-in for DevExpress.Data (DevExpress.Data.v18.2): plain state, no rendering.
namespace DevExpress.Data
{
    public enum ColumnSortOrder
    {
    }
}
