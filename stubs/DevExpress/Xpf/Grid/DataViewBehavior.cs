// Stand-in for DevExpress.Xpf.Grid (DevExpress.Xpf.Grid.v18.2): the behaviour of a grid view.
namespace DevExpress.Xpf.Grid
{
    public abstract class DataViewBehavior
    {
        protected DataViewBehavior(GridViewBase view)
        {
            View = view;
        }

        public GridViewBase View { get; }
    }
}
