// Stand-in for DevExpress.Xpf.Grid.Native (DevExpress.Xpf.Grid.v18.2): the table view behaviour of a grid control.
namespace DevExpress.Xpf.Grid.Native
{
    public class GridTableViewBehavior : TableViewBehavior
    {
        public GridTableViewBehavior(TableView view) : base(view)
        {
        }
    }
}
