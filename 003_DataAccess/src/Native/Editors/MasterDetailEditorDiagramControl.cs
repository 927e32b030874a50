/*
 * Hosts the master-detail diagram and connects user actions to the editor view's presenter. For
 * connectors, the Delete command and the context menu call RemoveCondition, and the menu and an
 * edit request open the relation editor. The control clears any selection of more than one item,
 * and curved connectors go through a custom two-bend routing strategy. Dragging a single column
 * shadows every column that the presenter says would need a new relation, then runs a WPF
 * drag-and-drop that the target column item handles. The data-binding behavior places each query
 * container from stored metadata and then lets later bounds changes flow back. The key selector
 * keys each column by its query and column name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Markup;

using DevExpress.DataAccess.Native.Sql.MasterDetail;
using DevExpress.DataAccess.Sql;
using DevExpress.DataAccess.UI.Localization;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Diagram.Core.Routing;
using DevExpress.Mvvm.Native;
using DevExpress.Utils;
using DevExpress.Utils.Design;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Diagram;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class MasterDetailEditorDiagramControl : DiagramControl {
        public MasterDetailEditorDiagramControl() {
            Commands.RegisterHandlers(registrator => {
                registrator.RegisterHandler(DiagramCommandsBase.DeleteCommand, DeleteItem, CanDeleteItem);
            }, false);
            SelectionChanged += OnSelectionChanged;
        }

        /// <summary>
        /// Resolved through the editor attached to this control; it is null when there is no editor
        /// or its view is another type, so each action checks it first.
        /// </summary>
        public DiagramMasterDetailEditorView View {
            get { return MasterDetailEditor.GetEditor(this).With(x => x.View) as DiagramMasterDetailEditorView; }
        }

        protected override IEnumerable<IBarManagerControllerAction> CreateContextMenu() {
            if(View == null)
                yield break;

            // The menu has entries only when a connector is the primary selection; otherwise it is
            // empty.
            if(PrimarySelection is MasterDetailDiagramConnector) {
                var connector = (MasterDetailDiagramConnector)PrimarySelection;
                // Delete uses the relation captured here when the menu is built, while Edit reads
                // connector.Relation again when it runs.
                var relation = (ConnectorInfo)connector.Relation;

                var editItem = new BarCheckItem() { Content = DataAccessUILocalizer.GetString(DataAccessUIStringId.QueryBuilder_EditRelation),
                    Command = DelegateCommandFactory.Create(() =>
                        View.Presenter.EditRelation(connector.Relation.RelationName))
                };
                yield return editItem;

                var deleteItem = new BarCheckItem() { Content = DataAccessUILocalizer.GetString(DataAccessUIStringId.QueryBuilder_DeleteCondition),
                    Command = DelegateCommandFactory.Create(() =>
                        View.Presenter.RemoveCondition(relation.RelationName, relation.MasterQuery, relation.MasterColumn, relation.DetailQuery, relation.DetailColumn)),
                    Glyph = DXImageHelper.GetImageSource("Delete", ImageSize.Size32x32)
                };
                yield return deleteItem;
            }
        }

        protected override IEnumerable<IBarManagerControllerAction> CreateContextToolBar() {
            // No context toolbar is shown.
            return null;
        }

        protected override DiagramController CreateController() {
            return new MasterDetailDiagramController(this);
        }

        protected class MasterDetailDiagramController : DiagramController {
            public MasterDetailDiagramController(MasterDetailEditorDiagramControl diagram)
                : base(diagram) {
                RegisterRoutingStrategy(ConnectorType.Curved, EditorCurvedRoutingStrategy.Instance);
            }
            internal override IEnumerable<DevExpress.Diagram.Core.ResizeMode> GetSelectionResizeModes() {
                // When every selected item is a query container, only None and Both are offered.
                // An empty selection also takes this branch, since All is true on an empty
                // sequence.
                if(SelectedItems.All(x => x is MasterDetailQueryDiagramContainer))
                    return new[] { DevExpress.Diagram.Core.ResizeMode.None, DevExpress.Diagram.Core.ResizeMode.Both };
                return base.GetSelectionResizeModes();
            }

            public class EditorCurvedRoutingStrategy : RightAngleRoutingStrategy {
                static EditorCurvedRoutingStrategy instance;

                /// <summary>
                /// Picks the x of a connector's bend beside an anchor. For left-to-right flow, an
                /// anchor is on the right side when it lies more than 1 unit past the container's
                /// left inner edge; for right-to-left, when it lies more than 1 unit past the right
                /// inner edge. A right-side anchor bends at least 20 to the right, a left-side one
                /// at least 20 to the left, each pulled toward the midpoint. Example: begin anchor
                /// at x=300 in a container with left inner edge 105 (right side), and end anchor at
                /// x=400 with inner edge 400 (left side). The midpoint is 350, so
                /// beginX=max(320,350)=350 and endX=min(380,350)=350, which gives a single vertical
                /// segment at x=350.
                /// </summary>
                static double ChooseX(System.Windows.Controls.Control control, ConnectorPointInfo slot, double basePointX, double midPointX) {
                    var diagramItem = (DiagramItem)slot.Item.ParentItem();
                    var isRtl = control.FlowDirection == FlowDirection.RightToLeft;
                    bool placeOnRightSide = isRtl ? basePointX > diagramItem.Position.X + diagramItem.Bounds().Size.Width - diagramItem.Padding.Right - 1
                        : basePointX > diagramItem.Position.X + diagramItem.Padding.Left + 1;
                    if(!placeOnRightSide)
                        return Math.Min(basePointX - 20, midPointX);
                    return Math.Max(basePointX + 20, midPointX);
                }

                private EditorCurvedRoutingStrategy() {
                    // Routes may cross shapes; 20 matches the fixed offset used in ChooseX.
                    AvoidShapes = false;
                    ItemMargin = 20;
                }

                public static EditorCurvedRoutingStrategy Instance {
                    // Created on first access and then shared by every controller.
                    get { return instance ?? (instance = new EditorCurvedRoutingStrategy()); }
                }

                protected override IEnumerable<Point> GetRoutePoints(IDiagramControl diagram, IEnumerable<IDiagramItem> items, ConnectorProxy proxy) {
                    var begin = proxy.ActualPoint(ConnectorPointType.Begin);
                    var end = proxy.ActualPoint(ConnectorPointType.End);
                    var middleX = (begin.X + end.X) / 2;

                    var control = (System.Windows.Controls.Control)diagram;
                    var beginX = ChooseX(control, proxy.Begin, begin.X, middleX);
                    var endX = ChooseX(control, proxy.End, end.X, middleX);

                    // Returns only the two bends, each at its own anchor's height.
                    return new List<Point>() {
                        new Point(beginX, begin.Y),
                        new Point(endX, end.Y)
                    };
                }
                protected override IEnumerable<Point> GetValidatedRoute(IDiagramControl diagram, IEnumerable<IDiagramItem> items, ConnectorProxy connectorProxy) {
                    return null;
                }
                protected override IEnumerable<Point> OnMoveMiddlePoint(ConnectorProxy proxy, int pointIndex, Point point) {
                    // Moving a middle point replaces only the point at that index.
                    return proxy.Points.SetElementAt(pointIndex, point);
                }
            }
        }

        /// <summary>
        /// Unsubscribes during the clear so that a SelectionChanged raised by ClearSelection does
        /// not re-enter this handler. A multi-selection is emptied rather than trimmed to one item.
        /// </summary>
        void OnSelectionChanged(object sender, DiagramSelectionChangedEventArgs e) {
            SelectionChanged -= OnSelectionChanged;
            if(SelectedItems.Count > 1) {
                ClearSelection();
            }
            SelectionChanged += OnSelectionChanged;
        }

        void DeleteItem() {
            if(View == null)
                return;
            // Same test as CanDeleteItem: Delete removes only a single selected connector's
            // condition.
            if(SelectedItems.Count != 1 || !(SelectedItems[0] is MasterDetailDiagramConnector))
                return;

            var connector = (MasterDetailDiagramConnector)SelectedItems.Single();
            var relation = connector.Relation;
            View.Presenter.RemoveCondition(relation.RelationName, relation.MasterQuery, relation.MasterColumn, relation.DetailQuery, relation.DetailColumn);
        }

        bool CanDeleteItem() {
            if(View == null)
                return false;
            return SelectedItems.Count == 1 && SelectedItems.Single() is MasterDetailDiagramConnector;
        }

        /// <summary>
        /// Handles dragging a single column item; all other drags keep the base behavior. Other
        /// columns are flagged Shadowed before the drag and unflagged after it.
        /// </summary>
        protected override void OnCustomItemDrag(DiagramCustomItemDragEventArgs e) {
            base.OnCustomItemDrag(e);
            if(e.Items.Count != 1)
                return;

            var firstItem = e.Items.Single() as MasterDetailColumnDiagramItem;
            if(firstItem == null)
                return;

            // Walks every top-level item and its nested children, so columns in all query
            // containers are checked.
            foreach(var otherItem in Items.SelectMany(i => i.GetSelfAndChildren()).OfType<MasterDetailColumnDiagramItem>()) {
                if(otherItem != firstItem) {
                    var relationInfo = new MasterDetailInfo(firstItem.Query.QueryName, otherItem.Query.QueryName, firstItem.ColumnName, otherItem.ColumnName);
                    var warning = View.Presenter.CheckForWarningsRelation(relationInfo);
                    // Only a NeedToCreate warning for the relation from the dragged column to this
                    // one sets the flag.
                    otherItem.Column.Shadowed = warning.Code == WarningCode.NeedToCreate;
                }
            }

            // The data is stored under the column's type, which is the format OnPreviewDrop on the
            // target column item reads.
            var data = new DataObject(firstItem.Column);
            // DoDragDrop returns only when the drag ends, so the loop below runs after any drop
            // has been processed.
            e.Result = DragDrop.DoDragDrop(firstItem, data, DragDropEffects.Move);

            foreach(var otherItem in Items.SelectMany(i => i.GetSelfAndChildren()).OfType<MasterDetailColumnDiagramItem>()) {
                otherItem.Column.Shadowed = false;
            }
            e.Handled = true;
        }

        protected override void OnShowingEditor(DiagramShowingEditorEventArgs e) {
            var Connector = e.Item as MasterDetailDiagramConnector;
            // For a connector with a relation, the relation editor opens instead of in-place
            // editing, and the in-place editor is cancelled.
            if(Connector != null && Connector.Relation != null && View != null) {
                View.Presenter.EditRelation(Connector.Relation.RelationName);
                e.Cancel = true;
            }

            base.OnShowingEditor(e);
        }
    }

    public class MasterDetailEditorDiagramDataBindingBehavior : DiagramDataBindingBehavior {
        bool scrollOnFirstTime;
        protected override void OnItemsGenerated(DiagramItemsGeneratedEventArgs e) {
            var p = AssociatedObject.Controller.LayersHost.DiagramAreaOffset;
            base.OnItemsGenerated(e);
            // The zoom resets to 1 on every generation, but scrolling to the origin happens only
            // the first time.
            AssociatedObject.ZoomFactor = 1;

            if(!scrollOnFirstTime) {
                AssociatedObject.ScrollToPoint(new Point(0, 0), HorizontalAlignment.Left, VerticalAlignment.Top);
                scrollOnFirstTime = true;
            }
        }

        /// <summary>
        /// Restores each query container's position and size from the presenter's stored metadata.
        /// The event is marked handled on every call, even when no item is a query.
        /// </summary>
        protected override void OnCustomLayoutItems(DiagramCustomLayoutItemsEventArgs e) {

            foreach(DiagramItem item in e.Items) {
                var query = item.DataContext as MasterDetailQuery;
                if(query != null) {
                    // Assumes any item whose DataContext is a MasterDetailQuery is generated as a
                    // query container.
                    var queryPosition = (MasterDetailQueryDiagramContainer)item;
                    var data = queryPosition.Diagram.With(x => x.View).With(x => x.ViewModel as MasterDetailViewModel).With(x => x.Presenter);
                    if(data != null) {
                        var metaInfo = data.Queries[query.Name].Meta;

                        var pos = metaInfo.Pos;
                        queryPosition.Position = new Point(pos.X, pos.Y);
                        var size = metaInfo.Size;
                        queryPosition.Width = size.Width;
                        queryPosition.Height = size.Height;

                        // Enabled only after the stored bounds are applied, so later moves and
                        // resizes are written back to the metadata.
                        queryPosition.AllowChangePositionInSelectionItemData();
                    }
                }
            }

            e.Handled = true;
        }
    }

    public class MasterDetailKeySelectorExtension : MarkupExtension, IKeySelector {
        #region IKeySelector Members

        /// <summary>
        /// Non-column objects are their own key. A column's key is its query name, a newline, then
        /// its column name; for example, query "Orders" with column "ID" gives "Orders\nID".
        /// </summary>
        object IKeySelector.GetKey(object obj) {
            var column = obj as MasterDetailColumn;
            if(column == null)
                return obj;

            return column.Query.Name + "\n" + column.Name;
        }

        #endregion
        public override object ProvideValue(System.IServiceProvider serviceProvider) {
            // Returns itself, so a XAML use of the extension yields this key selector.
            return this;
        }
    }
}
