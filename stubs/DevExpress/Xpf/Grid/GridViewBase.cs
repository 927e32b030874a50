// Stand-in for DevExpress.Xpf.Grid (DevExpress.Xpf.Grid.v18.2): the view of a grid.
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors.Filtering;

namespace DevExpress.Xpf.Grid
{
    public abstract class GridViewBase : Control
    {
        public static readonly DependencyProperty VisibleColumnsProperty =
            DependencyProperty.Register("VisibleColumns", typeof(object), typeof(GridViewBase));

        public event FilterEditorEventHandler FilterEditorCreated;

        public event CellValueChangedEventHandler CellValueChanged;

        public GridControl Grid { get; internal set; }

        public int FocusedRowHandle { get; set; } = GridControl.InvalidRowHandle;

        public void SelectAll()
        {
            Grid?.SelectAll();
        }

        // Shows the filter criteria of the grid as text in a dialog; closing the dialog takes the text as the grid's filter.
        public void ShowFilterEditor(GridColumn column)
        {
            var filterControl = new FilterControl { Text = Grid.FilterString, AcceptsReturn = true };
            FilterEditorCreated?.Invoke(this, new FilterEditorEventArgs(filterControl));
            var window = new Window { Title = "Filter", Content = filterControl, Width = 500, Height = 200, Owner = Window.GetWindow(this) };
            window.Closing += (s, a) => Grid.FilterString = filterControl.Text;
            window.ShowDialog();
        }

        public void CloseEditor()
        {
        }
    }
}
