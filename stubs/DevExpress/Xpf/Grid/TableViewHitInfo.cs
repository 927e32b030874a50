// Stand-in for DevExpress.Xpf.Grid (DevExpress.Xpf.Grid.v18.2): what lies under a point of a table view; without drawn rows nothing is hit.
namespace DevExpress.Xpf.Grid
{
    public enum TableViewHitTest
    {
        None,
        EmptyArea,
        EmptyAreaBelowRows,
        TopRowIndicator,
        RowIndicator,
        RowCell,
        ColumnHeader
    }

    public class TableViewHitInfo
    {
        public TableViewHitInfo(TableViewHitTest hitTest, int rowHandle)
        {
            HitTest = hitTest;
            RowHandle = rowHandle;
        }

        public TableViewHitTest HitTest { get; }

        public int RowHandle { get; }

        public bool InRowCell
        {
            get { return HitTest == TableViewHitTest.RowCell; }
        }
    }
}
