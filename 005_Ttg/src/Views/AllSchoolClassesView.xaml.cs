/*
 * Code-behind for the school class grid: it builds the grid columns in code, then ties the grid to
 * its view model's events once a DataContext arrives. Before a save the open cell editor is closed
 * and the grid's ItemsSource is cleared. The next load rebinds it to the view model's
 * SchoolClasses. Layout XML is read from and written to paths the view model supplies. Mouse
 * handling selects all rows from the top corner and opens the edit command on a double click
 * outside a cell.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Framework;

namespace Jalbebex.Ttg.Views
{
    /// <summary>
    /// Interaction logic for AllSchoolClassesView.xaml
    /// </summary>
    public partial class AllSchoolClassesView
    {
        public AllSchoolClassesView()
        {
            InitializeComponent();

            // Columns are added here, not in XAML, so saved layouts can match them by the names
            // set in InitializeColumns.
            InitializeColumns();

            this.DataContextChanged += (sender, args) =>
            {

                // The cast assumes the DataContext is always an AllSchoolClassesViewModel.
                var viewModel = (ViewModels.AllSchoolClassesViewModel) DataContext;

                // Ends any open cell edit so the value being typed is not left in the editor when
                // the save runs.
                viewModel.BeforeSave += (s, a) => { AllSchoolClassesGridControl.View.CloseEditor(); };

                viewModel.Loading += (s, a) =>
                {
                    // Binding only when ItemsSource is null leaves an existing binding in place
                    // across repeated loads.
                    if (AllSchoolClassesGridControl.ItemsSource == null)
                        AllSchoolClassesGridControl.ItemsSource = viewModel.SchoolClasses;
                };

                // Clearing the source here is what lets the next Loading event rebind the grid.
                viewModel.Saving += (s, a) => { AllSchoolClassesGridControl.ItemsSource = null; };

                viewModel.RequestLoadLayout += (s, a) =>
                {
                    try
                    {
                        // A malformed layout file is logged rather than thrown, so the grid keeps
                        // its current layout.
                        AllSchoolClassesGridControl.RestoreLayoutFromXml(a.LayoutPath);
                    }
                    catch (System.Xml.XmlException ex)
                    {
                        Event.LogException(ex, true);
                    }
                };

                viewModel.RequestSaveLayout += (s, a) => { AllSchoolClassesGridControl.SaveLayoutToXml(a.LayoutPath); };

            };

            // Select all rows when clicking the upper left corner
            AllSchoolClassesGridControl.PreviewMouseUp += (s, a) =>
            {
                GridControl g = (GridControl)s;
                // Hit testing works out which grid part the released mouse was over.
                TableViewHitInfo info = ((TableView)g.View).CalcHitInfo(a.OriginalSource as DependencyObject);
                if (info.HitTest == TableViewHitTest.TopRowIndicator)
                    g.SelectAll();
            };

        }

        protected override void OnPreviewMouseDoubleClick(MouseButtonEventArgs e)
        {
            // Hit information decides whether the click landed inside a data cell.
            var info = MainTableView.CalcHitInfo((DependencyObject) e.OriginalSource);

            // Check if double click is inside a cell.
            // Do not call EditCommand since DevExpress will start cell editing
            if (MainTableView.GetRowHandleByMouseEventArgs(e) == int.MinValue || info.InRowCell)
            {
                // Outside any row, or inside a cell, the grid's own double-click handling runs, so
                // cell editing still works.
                base.OnPreviewMouseDoubleClick(e);
                return;
            }

            // Marking the event handled stops the grid from acting on this double click as well.
            e.Handled = true;

            // The command is found at runtime through dynamic on the DataContext and runs only if
            // it is not null.
            var command = ((ICommand) ((dynamic) DataContext).EditCurrentSchoolClassCommand);
            if (command != null) command.Execute(null);
        }

        private void InitializeColumns()
        {
            var columns =
                new List<GridColumn>
                {
                    new GridColumn
                    {
                        // This unbound column gets its values from
                        // AllSchoolClassesGridControlCustomUnboundColumnData.
                        FieldName = "RowHandle",
                        Style = (Style) Application.Current.Resources["RowHandleColumnStyle"]
                    },
                    new GridColumn
                    {
                        FieldName = "ClassName",
                        Header = "Klasse",
                        Style = (Style) Application.Current.Resources["ReadOnlyColumnStyle"]
                    },
                    new GridColumn
                    {
                        FieldName = "ClassYear",
                        Header = Text.Resources.Strings.ClassYear,
                        SortMode = DevExpress.XtraGrid.ColumnSortMode.Value,
                        Style = (Style) Application.Current.Resources["ReadOnlyColumnStyle"]
                    },
                    new GridColumn
                    {
                        FieldName = "Teacher",
                        Header = Text.Resources.Strings.Teacher,
                        Style = (Style) Application.Current.Resources["DefaultColumnStyle"]
                    },
                    new GridColumn
                    {
                        FieldName = "TeacherAbbreviation",
                        Header = Text.Resources.Strings.TeacherAbbreviation,
                        Style = (Style) Application.Current.Resources["DefaultColumnStyle"]
                    },
                    new GridColumn
                    {
                        FieldName = "StudentCount",
                        Header = "Schüler",
                        Style = (Style) Application.Current.Resources["ReadOnlyColumnStyle"]
                    },
                    new GridColumn
                    {
                        FieldName = "Note",
                        Header = Text.Resources.Strings.Note,
                        Style = (Style) Application.Current.Resources["TextBoxColumnStyle"]
                    }
                };

            foreach (var c in columns)
            {
                // Names come from the field name, so "ClassName" becomes "ClassNameGridColumn".
                // Columns whose AllowResizing is False get no name.
                if (c.AllowResizing != DevExpress.Utils.DefaultBoolean.False)
                    c.Name = c.FieldName + "GridColumn";
                AllSchoolClassesGridControl.Columns.Add(c);
            }
        }

        private void ListViewsButtonClick(object sender, RoutedEventArgs e)
        {
            // Opens the popup that lists the available views.
            ListViewsPopup.IsOpen = true;
        }

        private void AvailableViewsListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Choosing a view closes the popup again.
            ListViewsPopup.IsOpen = false;
        }

        private void AllSchoolClassesGridControlCustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            // Only read requests for the row number column are answered, and every other column is
            // left alone.
            if (e.Column != null && e.Column.FieldName == "RowHandle" && e.IsGetData)
            {
                var rowHandle = AllSchoolClassesGridControl.GetRowHandleByListIndex(e.ListSourceRowIndex);
                // Row handles start at zero, so the display adds one: handle 0 shows as "1".
                e.Value = (rowHandle + 1).ToString();
            }
        }
    }
}
