// Stand-in for DevExpress.Xpf.Grid.Native (DevExpress.Xpf.Grid.v18.2): plain state, no rendering.
namespace DevExpress.Xpf.Grid.Native
{
    public class GridTableViewBehavior : TableViewBehavior
    {
    }
}
