/*
 * Defines the diagram elements of a master-detail relation editor: query containers that hold
 * column items, connectors that show relations, routed event arguments for a parameter rename, and
 * a template selector. A column item accepts a dropped column and turns the drop into an
 * add-condition command on the diagram's view. A query container opens the query editor on a left
 * double-click. Once layout has enabled it, a query container also writes its moved or resized
 * bounds back to the presenter's metadata for its query. The static constructors turn off copying
 * and deleting on all three element types, along with other edits per type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using DevExpress.DataAccess.Native.Sql.MasterDetail;
using DevExpress.DataAccess.Sql;
using DevExpress.DataAccess.UI.Localization;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.InteractiveLayout;
using DevExpress.Diagram.Core.Native;
using DevExpress.Diagram.Core.Routing;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Utils;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Diagram;
using DevExpress.Xpf.Core;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    /// <summary>
    /// Diagram item for one column inside a query container; its DataContext is expected to be a
    /// MasterDetailColumn.
    /// </summary>
    public class MasterDetailColumnDiagramItem : DiagramContentItem {
        static MasterDetailColumnDiagramItem() {
            DependencyPropertyRegistrator<MasterDetailColumnDiagramItem>.New()
                .OverrideMetadata(CanCopyProperty, false)
                .OverrideMetadata(CanRotateProperty, false)
                .OverrideMetadata(CanDeleteProperty, false)
                .OverrideMetadata(CanResizeProperty, false)
                .OverrideMetadata(AllowDropProperty, true);
        }

        protected override DiagramContentItemController CreateContentItemController() {
            return new MasterDetailColumnController(this);
        }

        private class MasterDetailColumnController : DiagramContentItemController {
            public MasterDetailColumnDiagramItem Item {
                get { return (MasterDetailColumnDiagramItem)base.Item; }
            }

            public MasterDetailColumnController(DiagramContentItem item) : base(item) { }

            /// <summary>
            /// Yields two anchors, both at half the item's height: one on the item's left edge and
            /// one just past the end of the column text. For example, text placed at x=10 with
            /// width 80 gives a right anchor at x=80+10+2=92.
            /// </summary>
            protected override System.Collections.Generic.IEnumerable<Point> GetConnectionPointsCore() {
                var item = Item;
                // The cast throws InvalidCastException if the item's content is anything other
                // than a TextBlock.
                var txtBlock = (TextBlock)item.Content;
                var offsetX = txtBlock.TranslatePoint(new Point(), item).X + 2;
                yield return new Point(0, item.ActualHeight / 2);
                yield return new Point(txtBlock.ActualWidth + offsetX, item.ActualHeight / 2);
            }
        }

        public MasterDetailColumn Column {
            get { return DataContext as MasterDetailColumn; }
        }

        public MasterDetailQueryDiagramContainer Query {
            get { return ParentItem as MasterDetailQueryDiagramContainer; }
        }

        public string ColumnName {
            get { return Column.With(x => x.Name); }
        }

        public string QueryName {
            get { return Query.With(x => x.Name); }
        }

        protected override void OnPreviewDrop(DragEventArgs e) {
            base.OnPreviewDrop(e);

            // Bails out when the owning query, its diagram or the diagram's view is missing,
            // because the add-condition command lives on that view.
            if(Query.Return(x => x.Diagram, () => null).Return(x => x.View, () => null) == null)
                return;

            // GetData returns null when the drag payload holds no MasterDetailColumn, so drops of
            // other data are ignored.
            var column = (MasterDetailColumn)e.Data.GetData(typeof(MasterDetailColumn));
            if(column == null)
                return;

            // The dragged column supplies the first query/column pair and this drop target the
            // second. This is the same order the diagram control uses when it checks relation
            // warnings during the drag.
            Query.Diagram.View.AddConditionCommand.Execute(new ConditionInfo(column.Query.Name, column.Name, Column.Query.Name, Column.Name));
        }
    }

    public class MasterDetailQueryDiagramContainer : DiagramContainer {
        static MasterDetailQueryDiagramContainer() {
            DependencyPropertyRegistrator<MasterDetailQueryDiagramContainer>.New()
                .OverrideMetadata(CanCopyProperty, false)
                .OverrideMetadata(CanRotateProperty, false)
                .OverrideMetadata(CanDeleteProperty, false)
                .OverrideMetadata(ShowHeaderProperty, true)
                .OverrideMetadata(CanAddItemsProperty, false)
                .OverrideMetadata(CanEditProperty, false)
                .OverrideMetadata(DragModeProperty, ContainerDragMode.ByHeader);
        }

        /// <summary>
        /// Stays false until the layout behavior has applied the stored bounds. Bounds changes
        /// before that point do not overwrite the presenter's saved position and size.
        /// </summary>
        bool allowChangeInSelectionItemData;
        internal void AllowChangePositionInSelectionItemData() {
            allowChangeInSelectionItemData = true;
        }

        protected override void OnBoundsChanged(DiagramItemBoundsChangedEventArgs e) {
            base.OnBoundsChanged(e);
            if(Diagram == null || Diagram.View == null || Query == null)
                return;

            var viewModel = Diagram.View.ViewModel as MasterDetailViewModel;
            if(viewModel == null)
                return;

            // The indexer assumes the presenter holds an entry under this query's name.
            var data = viewModel.Presenter.Queries[Query.Name].Meta;
            if(allowChangeInSelectionItemData && data != null) {
                // Diagram coordinates are doubles; the metadata stores them as floats.
                data.Pos = new PointFloat(Convert.ToSingle(e.NewPosition.X), Convert.ToSingle(e.NewPosition.Y));
                data.Size = new System.Drawing.SizeF(Convert.ToSingle(e.NewSize.Width), Convert.ToSingle(e.NewSize.Height));
            }
        }

        protected override void OnPreviewMouseDoubleClick(MouseButtonEventArgs e) {
            base.OnPreviewMouseDoubleClick(e);

            // Only a left-button double-click opens the editor; the event is marked handled only
            // in that case.
            if(Diagram == null || Diagram.View == null || Query == null || e.ChangedButton != MouseButton.Left)
                return;

            Diagram.View.Presenter.EditQuery(Query.Name);
            e.Handled = true;
        }

        protected override DiagramContainerController CreateContainerController() {
            return new MasterDetailQueryDiagramContainerController(this);
        }

        protected class MasterDetailQueryDiagramContainerController : DiagramContainerController { 

            public MasterDetailQueryDiagramContainerController(MasterDetailQueryDiagramContainer item) : base(item) {
            }

            /// <summary>
            /// Passes no header text, so padding is computed as if the header were empty, whatever
            /// header is given.
            /// </summary>
            internal override IActualPaddingInfo CalculateActualPadding(Size itemSize, string header) {
                return base.CalculateActualPadding(itemSize, null);
            }
        }

        public MasterDetailEditorDiagramControl Diagram {
            get { return GetDiagram() as MasterDetailEditorDiagramControl; }
        }

        public MasterDetailQuery Query {
            get { return DataContext as MasterDetailQuery; }
        }

        public string QueryName {
            get { return Query.With(x => x.Name); }
        }
    }

    /// <summary>
    /// Routed event arguments that carry a parameter's old and new names.
    /// </summary>
    public class RenameParameterEventArgs : RoutedEventArgs {
        readonly string oldName;
        readonly string newName;

        public RenameParameterEventArgs(RoutedEvent routedEvent, object source, string oldName, string newName)
            : base(routedEvent, source) {
            this.oldName = oldName;
            this.newName = newName;
        }

        public string OldName {
            get { return oldName; }
        }
        public string NewName {
            get { return newName; }
        }
    }

    public class MasterDetailDiagramConnector : DiagramConnector {
        static MasterDetailDiagramConnector() {
            DependencyPropertyRegistrator<MasterDetailDiagramConnector>.New()
                .OverrideMetadata(CanCopyProperty, false)
                .OverrideMetadata(CanDeleteProperty, false)
                .OverrideMetadata(CanMoveProperty, false)
                .OverrideMetadata(CanResizeProperty, false)
                .OverrideMetadata(CanDragBeginPointProperty, false)
                .OverrideMetadata(CanDragEndPointProperty, false)
                .OverrideMetadata(TypeProperty, ConnectorType.Curved);
        }

        public MasterDetailEditorDiagramControl Diagram {
            get { return GetDiagram() as MasterDetailEditorDiagramControl; }
        }
        public ConnectorInfo Relation {
            // Yields null unless the DataContext is a Connection whose DataItem is a
            // ConnectorInfo.
            get { return (DataContext as Connection).Return(x => x.DataItem as ConnectorInfo, () => null); }
        }
    }

    public class MasterDetailEditorDiagramViewDataTemplateSelector : DataTemplateSelector {
        public DataTemplate TableTemplate {
            get;
            set;
        }
        public DataTemplate ColumnTemplate {
            get;
            set;
        }

        /// <summary>
        /// Queries get TableTemplate and columns get ColumnTemplate; any other item, including
        /// null, throws NotSupportedException.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            if (item is MasterDetailQuery) {
                return TableTemplate;
            }
            if (item is MasterDetailColumn) {
                return ColumnTemplate;
            }
            throw new NotSupportedException();
        }
    }
}
