/*
 * Draws a relation line between two column rows in the query builder diagram. Double-clicking the
 * line asks the diagram's view to edit the relation between the joined columns.
 */
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.DataAccess.QueryBuilder;
using DevExpress.Xpf.Diagram;
using System.Windows.Input;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class QueryBuilderDiagramConnector : DiagramConnector {
        /// <summary>
        /// This is null when the DataContext is not a Connection or its DataItem is not a
        /// QueryBuilderColumnsConnector.
        /// </summary>
        public QueryBuilderColumnsConnector DataItem { get { return (DataContext as Connection).With(x => x.DataItem as QueryBuilderColumnsConnector); } }

        public QueryBuilderDiagramControl GetDiagram() {
            return (QueryBuilderDiagramControl)base.GetDiagram();
        }

        protected override void OnPreviewMouseDoubleClick(MouseButtonEventArgs e) {
            base.OnPreviewMouseDoubleClick(e);

            // Each column comes from the end item's DataContext, and each table from that item's
            // parent. The casts throw if these are not query builder columns and tables. BeginItem
            // supplies the "from" side and EndItem the "to" side.
            var view = GetDiagram().View;
            var fromColumn = (QueryBuilderColumn)BeginItem.DataContext;
            var fromTable = (QueryBuilderTable)BeginItem.Controller.ParentItem.DataContext;
            var toColumn = (QueryBuilderColumn)EndItem.DataContext;
            var toTable = (QueryBuilderTable)EndItem.Controller.ParentItem.DataContext;

            view.EditRelation(fromTable.Name, fromColumn.Name, toTable.Name, toColumn.Name);
        }
    }
}
