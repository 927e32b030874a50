/*
 * Connects a DevExpress pivot grid and chart to a PivotViewModel by wiring the view model's
 * layout, reload and resize requests to grid calls. Cell handlers average a row's grades, blank
 * total rows and whitespace text, and feed the chart decimal grades with 0.1 for empty or zero
 * ones. The chart height is restored on load and written back on every resize.
 */
using System;
using System.Data;
using System.Windows;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.ViewModels;

namespace Jalbebex.Ttg.Views
{
	public partial class PivotView
	{
	    /// <summary>
	    /// Width given to every last-level item that has a value, after best fit has run.
	    /// </summary>
	    private const int DefaultColumnWidth = 64;

		public PivotView()
		{
			InitializeComponent();

		    // Handlers are attached each time the DataContext becomes a PivotViewModel; any other
		    // value leaves the view unwired.
		    DataContextChanged += (sender, args) =>
		    {
		        var viewModel = DataContext as PivotViewModel;
		        if (viewModel == null)
		            return;
                viewModel.RequestLoadLayout += (s, a) =>
                {
                    // Runs outside the try, so file read or write errors propagate; only XML parse
                    // errors from the restore are logged.
                    FixLayoutFile(a.LayoutPath);
                    try
                    {
                        MainPivotGridControl.RestoreLayoutFromXml(a.LayoutPath);
                    }
                    catch (System.Xml.XmlException e)
                    {
                        Event.LogException(e, true);
                    }
                };
		        viewModel.RequestSaveLayout += (s, a) => MainPivotGridControl.SaveLayoutToXml(a.LayoutPath);
		        viewModel.RequestUpdateDataSource += (s, a) =>
		        {
		            MainPivotGridControl.ReloadData();
		            // The rectangle (0, 1, ColumnCount, 1) selects the whole row at index 1, so at
		            // least two rows are needed.
		            if (MainPivotGridControl.RowCount > 1)
		                MainPivotGridControl.Selection = new System.Drawing.Rectangle(0, 1, MainPivotGridControl.ColumnCount, 1);
		        };
                viewModel.RequestResizeGradeColumns += (s, a) =>
                {
                    using (new WaitDialog("Die Spaltenbreite wird angepasst...", null, true))
                    {
                        // BestFit neither works with Min/MaxWidth nor with ItemSizeProvider
                        MainPivotGridControl.BestFit();
                        var visualItems = DevExpress.Xpf.PivotGrid.PivotGridControl.GetData(MainPivotGridControl).VisualItems;
                        // After BestFit, every last-level item with a value is reset to
                        // DefaultColumnWidth, so only skipped items such as totals keep their
                        // fitted width.
                        for (int i = 0; i < visualItems.GetLastLevelItemCount(true); i++)
                        {
                            var item = visualItems.GetLastLevelItem(true, i);
                            if (item == null || item.Value == null)
                                continue; // Skip total header etc.
                            var size = visualItems.CellSizeProvider.GetLastLevelItemSize(item);
                            size.Width = DefaultColumnWidth;
                            visualItems.CellSizeProvider.SetItemSize(item, size);
                        }
                    }
                };
            };

		    Loaded += (s, a) =>
		    {
                if (MainPivotGridControl.RowCount > 1) MainPivotGridControl.Selection = new System.Drawing.Rectangle(0, 1, MainPivotGridControl.ColumnCount, 1);

                // Direct cast: the DataContext must already be a PivotViewModel when the view
                // loads.
                var viewModel = (PivotViewModel) DataContext;
                // The height is restored before the size handler is attached; the handler then
                // keeps ChartHeight in step with the chart's actual height.
                ChartColumnDefinition.Height = new GridLength(viewModel.ChartHeight);

                MainChartControl.SizeChanged += MainChartControlOnSizeChanged;
            };
        }

        private void FixLayoutFile(string path)
        {
            // Reads the whole layout file, drops the extra closing brace in ">{0}}<" text and
            // writes the file back in place.
            var content = System.IO.File.ReadAllText(path);
            content = content.Replace(">{0}}<", ">{0}<");
            // Without this sleep, the OS thinks file is no longer in use but is not the case
            System.Threading.Thread.Sleep(10);
            System.IO.File.WriteAllText(path, content);
        }


        private void MainChartControlOnSizeChanged(object sender, SizeChangedEventArgs args)
        {
            var element = (FrameworkElement) sender;
            var viewModel = (PivotViewModel) DataContext;
            viewModel.ChartHeight = element.ActualHeight;
        }

        private void MainPivotGridControlOnCustomCellValue(object sender, DevExpress.Xpf.PivotGrid.PivotCellValueEventArgs args)
        {
            // Runs for cells lacking a column or row field and averages the row's non-empty,
            // non-zero grades. For example, cells 2.0, null and 3.0 across three columns give an
            // emptyCount of 1, so the result is 5.0 / 2 = 2.50.
            if (args.ColumnField == null || args.RowField == null)
            {
                var emptyCount = 0;
                decimal totalGrade = 0m;
                for (int column = 0; column < MainPivotGridControl.ColumnCount; column++)
                {
                    var cell = MainPivotGridControl.GetCellValue(column, args.RowIndex);
                    if (cell == null)
                    {
                        emptyCount++;
                        continue;
                    }
                    // Decimals are used as they are and strings go through
                    // GradeToColorConverter.GetGrade. Any other type, or a string that yields no
                    // grade, becomes 0 and counts as empty.
                    var grade = cell as decimal? ?? 0.0m;
                    if (cell is string stringGrade)
                        grade = GradeToColorConverter.GetGrade(stringGrade) ?? 0.0m;
                    if (grade == 0.0m)
                    {
                        emptyCount++;
                        continue;
                    }
                    totalGrade += grade;
                }
                var validEntries = MainPivotGridControl.ColumnCount - emptyCount;
                // With no valid entries, the fixed text "0,00" is returned instead of dividing by
                // zero.
                args.Value = validEntries == 0 ? "0,00" : (totalGrade / validEntries).ToString("F2");
                args.Handled = true;
            }

            // Checked after the average, so a total row ends up with no value even when the first
            // block set one.
            if (args.RowValueType == DevExpress.Xpf.PivotGrid.FieldValueType.Total)
            {
                args.Value = null;
                args.Handled = true;
            }
        }

        private void MainPivotGridControlOnCustomCellDisplayText(object sender, DevExpress.Xpf.PivotGrid.PivotCellDisplayTextEventArgs args)
        {
            var text = args.Value as string;
            if (text != null)
            {
                // Empty or whitespace text is shown as one non-breaking space; non-string values
                // keep the grid's default text.
                if (string.IsNullOrWhiteSpace(text))
                {
                    args.DisplayText = "\u00A0";
                    args.Handled = true;
                    return;
                }
                args.DisplayText = args.Value.ToString();
                args.Handled = true;
            }
        }

        private void MainPivotGridControlOnCustomChartDataSourceData(object sender, DevExpress.Xpf.PivotGrid.PivotCustomChartDataSourceDataEventArgs args)
        {
            if (args.ItemType == DevExpress.Xpf.PivotGrid.PivotChartItemType.CellItem)
            {
                // Missing values become 0.1 rather than 0, like zero grades below.
                if (args.Value == null || args.Value == DBNull.Value)
                {
                    args.Value = 0.1m;
                    return;
                }
                
                // Replace grades with floats for color rating purposes
                decimal? gradeValue = args.Value as decimal?;
                if (args.Value is string stringGrade)
                    gradeValue = GradeToColorConverter.GetGrade(stringGrade) ?? 0.0m;
                if (gradeValue == 0.0m)
                    gradeValue = 0.1m;
                // Values that are neither decimal nor string leave gradeValue null, so the chart
                // receives null for them.
                args.Value = gradeValue;
            }
        }

        private void MainPivotGridControlOnFieldValueDisplayText(object sender, DevExpress.Xpf.PivotGrid.PivotFieldDisplayTextEventArgs args)
        {
            if (args.ValueType == DevExpress.Xpf.PivotGrid.FieldValueType.GrandTotal)
                args.DisplayText = "ø";
        }
	}
}
