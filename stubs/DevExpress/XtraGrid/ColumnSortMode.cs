// Stand-in for DevExpress.XtraGrid (DevExpress.Data.v18.2): plain state, no rendering.
namespace DevExpress.XtraGrid
{
    public enum ColumnSortMode
    {
    }
}
