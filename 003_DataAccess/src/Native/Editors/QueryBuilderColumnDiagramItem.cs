/*
 * Represents one table column as a fixed row in the query builder diagram that other column rows
 * can be dropped onto. Dropping a single column row onto another asks the diagram's view to create
 * a relation from the dragged column to the target column. If both columns belong to the same
 * table, a warning message is shown instead.
 */
using System.Linq;
using System.Windows;
using DevExpress.Diagram.Core;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Xpf.DataAccess.QueryBuilder;
using DevExpress.Xpf.Diagram;
using DevExpress.DataAccess.UI.Localization;
using Point = System.Windows.Point;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class QueryBuilderColumnDiagramItem : DiagramContentItem {
        /// <summary>
        /// The metadata overrides stop users from resizing, rotating, deleting, copying or editing
        /// a column row, but let it accept drops.
        /// </summary>
        static QueryBuilderColumnDiagramItem() {
            DependencyPropertyRegistrator<QueryBuilderColumnDiagramItem>.New()
                .OverrideMetadata(DiagramItem.CanResizeProperty, false )
                .OverrideMetadata(DiagramItem.CanRotateProperty, false )
                .OverrideMetadata(DiagramItem.CanDeleteProperty, false )
                .OverrideMetadata(DiagramItem.CanCopyProperty, false )
                .OverrideMetadata(DiagramItem.CanEditProperty, false )
                .OverrideMetadata(AllowDropProperty, true)
            ;
        }
        public QueryBuilderColumnDiagramItem() {
            // Points are relative to the item's bounds: (0.0, 0.5) is the middle of the left edge
            // and (1.0, 0.5) the middle of the right edge, so connectors attach at the row's
            // sides.
            ConnectionPoints = new DiagramPointCollection(new[] {
                new Point(0.0, 0.5),
                new Point(1.0, 0.5)
            });
        }
        /// <summary>
        /// This is null when the parent item is not a table container.
        /// </summary>
        public QueryBuilderTableDiagramContainer TableItem { get { return ParentItem as QueryBuilderTableDiagramContainer; } }
        public DevExpress.Xpf.DataAccess.QueryBuilder.QueryBuilderColumn Column { get { return DataContext as DevExpress.Xpf.DataAccess.QueryBuilder.QueryBuilderColumn; } }

        public QueryBuilderDiagramControl GetDiagram() {
            return (QueryBuilderDiagramControl)base.GetDiagram();
        }

        protected override void OnPreviewDrop(DragEventArgs e)
        {
            base.OnPreviewDrop(e);

            // Drops that do not carry an array of column items are left to the base handling and
            // are not marked handled.
            if (!e.Data.GetDataPresent(typeof (QueryBuilderColumnDiagramItem[])))
                return;

            // The drop is marked handled before the remaining checks, so every column-item drop
            // stops here even when no relation is made.
            e.Handled = true;

            var items = (QueryBuilderColumnDiagramItem[])e.Data.GetData(typeof (QueryBuilderColumnDiagramItem[]));
            // Dragging several columns at once never creates a relation.
            if (items.Length != 1)
                return;

            var item = items.Single();
            if (item == null || item.Column == null || item.Column.Name == null || Column == null || Column.Name == null)
                return;

            var fieldInfo = item.Column;

            // With yields null if GetDiagram returns null, so a missing diagram or view ends the
            // drop without any message.
            var diagramView = GetDiagram().With(x => x.View);
            if (diagramView == null)
                return;

            if (Column.Parent == fieldInfo.Parent) {
                IMessageBoxAccessor messageBoxAccessor = diagramView.With(x => x.QueryBuilderUI).With(x => x.MessageBoxAccessor);
                if (messageBoxAccessor == null)
                    return;
                messageBoxAccessor.DoWithService(
                    dialog => dialog.ShowMessage(
                        string.Format(DataAccessUILocalizer.GetString(DataAccessUIStringId.QueryBuilderRelationBetweenTwoColumnsOfTheSameTable), TableItem.With(x => x.Table.Name)),
                        DataAccessUILocalizer.GetString(DataAccessUIStringId.MessageBoxWarningTitle),
                        MessageButton.OK,
                        MessageIcon.Warning
                        ));

                return;
            }

            // The dragged column is the "from" side and this row's column is the "to" side. For
            // example, dropping Orders.CustomerID onto Customers.ID calls AddRelation("Orders",
            // "CustomerID", "Customers", "ID").
            diagramView.AddRelation(item.TableItem.Table.Name, fieldInfo.Name, TableItem.Table.Name, Column.Name);
        }

    }
}
