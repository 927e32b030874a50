// Stand-in for DevExpress.Xpf.Grid (DevExpress.Xpf.Grid.v18.2): builds the row data of a view.
namespace DevExpress.Xpf.Grid
{
    public class DataTreeBuilder
    {
        public DataTreeBuilder(GridViewBase view)
        {
            View = view;
        }

        public GridViewBase View { get; }
    }
}
