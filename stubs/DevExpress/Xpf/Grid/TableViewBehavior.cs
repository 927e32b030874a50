// Stand-in for DevExpress.Xpf.Grid (DevExpress.Xpf.Grid.v18.2): the behaviour of a table view: it makes the row elements.
using System;
using System.Windows;

namespace DevExpress.Xpf.Grid
{
    public class TableViewBehavior : DataViewBehavior
    {
        public TableViewBehavior(TableView view) : base(view)
        {
        }

        protected virtual RowData CreateRowDataCore(DataTreeBuilder treeBuilder, bool updateOnlyData)
        {
            return new RowData(treeBuilder, updateOnlyData, true, true);
        }

        internal RowData CreateRowData(DataTreeBuilder treeBuilder)
        {
            return CreateRowDataCore(treeBuilder, false);
        }

        FrameworkElement CreateElement(Func<FrameworkElement> createLightweight, Func<FrameworkElement> createDefault, UseLightweightTemplates useLightweightTemplates)
        {
            return (useLightweightTemplates & UseLightweightTemplates.Row) != 0 ? createLightweight() : createDefault();
        }
    }
}
