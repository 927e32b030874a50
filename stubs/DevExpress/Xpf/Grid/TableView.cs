// Stand-in for DevExpress.Xpf.Grid (DevExpress.Xpf.Grid.v18.2): a table view of a grid: format conditions, summary and selection settings.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Grid.ConditionalFormatting;

namespace DevExpress.Xpf.Grid
{
    public class TableView : GridViewBase, DevExpress.Xpf.Printing.IPrintableControl
    {
        private DataViewBehavior behavior;

        public event FocusedRowChangedEventHandler FocusedRowChanged;

        public event EventHandler FocusedRowHandleChanged;

        public event CellValueChangedEventHandler CellValueChanging;

        public event ShowingEditorEventHandler ShowingEditor;

        public event System.EventHandler<EditorEventArgs> ShownEditor;

        public ObservableCollection<FormatCondition> FormatConditions { get; } = new ObservableCollection<FormatCondition>();

        public bool ShowTotalSummary { get; set; }

        public bool PrintAutoWidth { get; set; } = true;

        protected internal TableViewBehavior TableViewBehavior
        {
            get { return (TableViewBehavior)(behavior ?? (behavior = CreateViewBehavior())); }
        }

        protected virtual DataViewBehavior CreateViewBehavior()
        {
            return new TableViewBehavior(this);
        }

        /// <summary>
        /// CommitEditing and PostEditor do nothing here, unlike DevExpress, which save the active
        /// editor's value.
        /// </summary>
        public void CommitEditing()
        {
        }

        public void PostEditor()
        {
        }

        public void SelectRow(int rowHandle)
        {
            var oldRow = Grid?.GetRow(FocusedRowHandle);
            FocusedRowHandle = rowHandle;
            FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(oldRow, Grid?.GetRow(rowHandle)));
            FocusedRowHandleChanged?.Invoke(this, EventArgs.Empty);
        }

        // Columns are not drawn here; a best-fit column takes its automatic width.
        public void BestFitColumn(GridColumn column)
        {
            column.Width = double.NaN;
        }

        /// <summary>
        /// This and GetRowHandleByMouseEventArgs always report no hit and InvalidRowHandle, unlike
        /// DevExpress, which test the position.
        /// </summary>
        public TableViewHitInfo CalcHitInfo(DependencyObject element)
        {
            return new TableViewHitInfo(TableViewHitTest.None, GridControl.InvalidRowHandle);
        }

        public int GetRowHandleByMouseEventArgs(MouseEventArgs e)
        {
            return GridControl.InvalidRowHandle;
        }
    }
}
