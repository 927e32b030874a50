/*
 * A diagram container for one query-builder table, expecting a QueryBuilderTable as its
 * DataContext. When the in-place editor closes, the new text is assigned as the table item's name.
 * If that assignment throws, the exception message is shown as a warning through the diagram
 * view's message-box accessor, and the display name is left unrefreshed. Bounds changes are copied
 * into the table item's position and size only after AllowChangePositionInSelectionItemData has
 * been called. Bounds changes that arrive earlier are not written back. The nested controller
 * allows deletion unconditionally and sizes padding without a header.
 */
using System;
using System.Drawing;
using System.Linq.Expressions;
using System.Windows;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.InteractiveLayout;
using DevExpress.DataAccess.Native.Sql.QueryBuilder;
using DevExpress.DataAccess.UI.Localization;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.DataAccess.QueryBuilder;
using DevExpress.Xpf.Diagram;
using DevExpress.Utils;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class QueryBuilderTableDiagramContainer : DiagramContainer {
        /// <summary>
        /// Starts false and is only ever set to true; nothing here resets it.
        /// </summary>
        bool allowChangeInSelectionItemData;
        protected class QueryBuilderTableDiagramContainerController : DiagramContainerController {
            public QueryBuilderTableDiagramContainerController(QueryBuilderTableDiagramContainer item) : base(item) { }
            internal override bool CanDeleteCore() {
                return true;
            }
            internal override IActualPaddingInfo CalculateActualPadding(System.Windows.Size itemSize, string header) {
                // Passing null instead of the header makes padding independent of the header text.
                return base.CalculateActualPadding(itemSize, null);
            }
        }
        public QueryBuilderTableDiagramContainer()
            : base() {
        }
        public QueryBuilderTable Table {
            // Null when the DataContext is anything other than a QueryBuilderTable.
            get { return DataContext as QueryBuilderTable; }
        }
        public new QueryBuilderDiagramControl GetDiagram() {
            // A hard cast: hosting this container in a diagram of another type throws
            // InvalidCastException.
            return (QueryBuilderDiagramControl)base.GetDiagram();
        }
        protected override DiagramContainerController CreateContainerController() {
            return new QueryBuilderTableDiagramContainerController(this);
        }
        protected override void OnClosedEditor(DiagramClosedEditorEventArgs e) {
            base.OnClosedEditor(e);
            var diagram = GetDiagram();
            // Without a view, the rename is skipped entirely, not just its error reporting.
            if (diagram.View == null) return;
            (DataContext as QueryBuilderTable).Do(
                table => {
                    try {
                        // The setter may reject the name by throwing; the edited text is applied
                        // only if it succeeds.
                        table.TableItemData.Name = e.NewValue;
                    } catch (Exception ex) {
                        // Each With stops on null, so if the view has no UI or accessor, the error
                        // is dropped silently.
                        diagram.View.With(x => x.QueryBuilderUI).With(x => x.MessageBoxAccessor).
                            Do(accessor => accessor.DoWithService(dialog =>
                            dialog.ShowMessage(ex.Message,
                            DataAccessUILocalizerExtensions.GetString(DataAccessUIStringId.MessageBoxWarningTitle),
                            MessageButton.OK, MessageIcon.Warning)));
                        // Returning here skips the DisplayName notification, so the shown name
                        // stays unchanged after a rejected rename.
                        return;
                    }
                    table.RaisePropertyChanged(x => x.DisplayName);
                });
        }
        internal void AllowChangePositionInSelectionItemData() {
            allowChangeInSelectionItemData = true;
        }
        protected override void OnBoundsChanged(DiagramItemBoundsChangedEventArgs e) {
            base.OnBoundsChanged(e);
            var selectionItemData = (DataContext as QueryBuilderTable).With(x => x.TableItemData);
            if(allowChangeInSelectionItemData && selectionItemData != null) {
                // Diagram bounds are doubles, but the item data stores floats, so each coordinate
                // is narrowed with Convert.ToSingle.
                selectionItemData.Position = new PointFloat(Convert.ToSingle(e.NewPosition.X), Convert.ToSingle(e.NewPosition.Y));
                selectionItemData.Size = new SizeF(Convert.ToSingle(e.NewSize.Width), Convert.ToSingle(e.NewSize.Height));
            }
        }
    }
}
