/*
 * Code-behind for a grid of students' references: it builds the grid's columns and wires the grid
 * to the view model when the DataContext arrives, and redraws a per-student grade chart whenever
 * the focused row changes. Key presses and popup action lists in the reason editor insert names,
 * gendered pronouns or the previous student's reason into a TextBox through
 * ReportCardViewModel.InsertText. Two date editors can apply one registration or consultation date
 * to every student and save each of them. The view model drives loading, saving and layout
 * persistence through events, and the handlers here answer them against the grid.
 */
using Jalbebex.Ttg.Controls;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.Text.Resources;
using Jalbebex.Ttg.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Xml;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors;

namespace Jalbebex.Ttg.Views
{
    /// <summary>
    /// Interaction logic for AllReferencesView.xaml
    /// </summary>
    public partial class AllReferencesView
    {
        /// <summary>
        /// Chart captured from its Initialized event; it stays null until then, so focused-row
        /// changes before that point draw nothing.
        /// </summary>
        private ChartControl historyChart;

        public AllReferencesView()
        {
            // Set before InitializeComponent so that XAML bindings format dates and numbers in the
            // current culture rather than WPF's default en-US.
            Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);

            InitializeComponent();

            // All view model wiring waits for this event because the constructor has no
            // DataContext yet; a null DataContext is ignored.
            DataContextChanged += (sender, args) =>
            {
                var viewModel = (AllReferencesViewModel)DataContext;

                if (viewModel == null)
                {
                    return;
                }

                // Closes any open cell editor before a save, so a value still being typed is
                // written to the student first.
                viewModel.BeforeSave += (s, a) => AllReferencesGridControl.View.CloseEditor();
                viewModel.Loading += (s, a) =>
                {
                    // ItemsSource is attached only when the grid has none; Saving clears it, so
                    // the next Loading attaches the students again.
                    if (AllReferencesGridControl.ItemsSource == null)
                    {
                        AllReferencesGridControl.ItemsSource = viewModel.Students;
                    }
                };
                viewModel.Saving += (s, a) => AllReferencesGridControl.ItemsSource = null;

                viewModel.RequestLoadLayout += (s, a) =>
                {
                    // Only malformed layout XML is caught and logged; any other exception from
                    // restoring the layout propagates to the caller.
                    try
                    {
                        AllReferencesGridControl.RestoreLayoutFromXml(a.LayoutPath);
                    }
                    catch (XmlException e)
                    {
                        Event.LogException(e, true);
                    }
                };

                viewModel.RequestSaveLayout += (s, a) => { AllReferencesGridControl.SaveLayoutToXml(a.LayoutPath); };

                // Columns depend on the view model's school type and school name lists, so they
                // are built here and not in the constructor.
                InitializeColumns(viewModel);
            };
        }

        /// <summary>
        /// Builds every grid column in code and swaps it into the grid by FieldName, so running
        /// this again for a new DataContext replaces columns instead of duplicating them.
        /// </summary>
        private void InitializeColumns(AllReferencesViewModel viewModel)
        {
            var columns = new List<GridColumn>
            {
                new GridColumn { FieldName = "RowHandle", Style = (Style)Application.Current.Resources["RowHandleColumnStyle"] },
                new GridColumn { FieldName = "LastName", Header = Strings.LastName, Style = (Style)Application.Current.Resources["ReadOnlyColumnStyle"] },
                new GridColumn { FieldName = "FirstName", Header = Strings.FirstName, Style = (Style)Application.Current.Resources["ReadOnlyColumnStyle"] },
                new GridColumn { FieldName = "ProperName", Header = Strings.ProperName, Style = (Style)Application.Current.Resources["ReadOnlyColumnStyle"] },
                new GridColumn { FieldName = "ClassName", Header = "Klasse", Style = (Style)Application.Current.Resources["ReadOnlyColumnStyle"] },
                new GridColumn { FieldName = "Gender", Header = Strings.Gender, Style = (Style)Application.Current.Resources["ReadOnlyColumnStyle"] },
                new GridColumn { FieldName = "Tendency", Header = "Tendenz", Style = (Style)Application.Current.Resources["ReadOnlyColumnStyle"] },
                new GridColumn { FieldName = "Trend", Header = Strings.Trend, Tag = viewModel.SchoolTypesViewModel.Entries, Style = (Style)Application.Current.Resources["ComboBoxColumnStyle"] },
                new GridColumn { FieldName = "Request", Header = Strings.Request, Tag = viewModel.SchoolTypesViewModel.Entries, Style = (Style)Application.Current.Resources["ComboBoxColumnStyle"] },
                new GridColumn { FieldName = "Recommendation", Header = Strings.Recommendation, Tag = viewModel.SchoolTypesViewModel.Entries, Style = (Style)Application.Current.Resources["ComboBoxColumnStyle"] },
                new GridColumn { FieldName = "TargetSchool", Header = Strings.TargetSchool, Tag = viewModel.SchoolNamesViewModel.Entries, Style = (Style)Application.Current.Resources["ComboBoxColumnStyle"] },
                new GridColumn { FieldName = "ConsultationDate", Header = "Beratungsdatum", Style = (Style)Application.Current.Resources["DateTimeColumnStyle"] },
                new GridColumn { FieldName = "ConsultationTime", Header = "Beratungsuhrzeit", Style = (Style)Application.Current.Resources["TimeColumnStyle"] },
                new GridColumn { FieldName = "Reason", Header = Strings.Reason, Style = (Style)Application.Current.Resources["TextBoxColumnStyle"] },
                new GridColumn { FieldName = "RegistrationDate", Header = "Anmeldung", Style = (Style)Application.Current.Resources["DateTimeColumnStyle"] },
                new GridColumn { FieldName = "Decision", Header = "Elternentscheidung", Tag = viewModel.SchoolTypesViewModel.Entries, Style = (Style)Application.Current.Resources["ComboBoxColumnStyle"] },
                new GridColumn { FieldName = "ReadableTags", Header = "Markierungen", Style = (Style)Application.Current.Resources["ReadOnlyColumnStyle"], Fixed = FixedStyle.Left }
            };

            foreach (GridColumn column in columns)
            {
                // Only columns whose AllowResizing is not False get a name, built from the field,
                // for example "TrendGridColumn".
                if (column.AllowResizing != DevExpress.Utils.DefaultBoolean.False)
                {
                    column.Name = column.FieldName + "GridColumn";
                }

                // An existing column with the same FieldName, whether from XAML or an earlier run,
                // is removed before the new one is added.
                GridColumn existing = AllReferencesGridControl.Columns.FirstOrDefault(c => c.FieldName == column.FieldName);
                if (existing != null)
                {
                    AllReferencesGridControl.Columns.Remove(existing);
                }

                AllReferencesGridControl.Columns.Add(column);
            }
        }

        private void ListViewsButtonClick(object sender, RoutedEventArgs e)
        {
            ListViewsPopup.IsOpen = true;
        }

        private void AvailableViewsListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListViewsPopup.IsOpen = false;
        }

        /// <summary>
        /// Fills the unbound RowHandle column with a one-based number by visible position rather
        /// than by list index: a student at list index 7 that is shown first after sorting has row
        /// handle 0 and shows "1".
        /// </summary>
        private void AllReferencesGridControlCustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            if (e.Column != null && e.Column.FieldName == "RowHandle" && e.IsGetData)
            {
                int rowHandle = AllReferencesGridControl.GetRowHandleByListIndex(e.ListSourceRowIndex);

                e.Value = (rowHandle + 1).ToString();
            }
        }

        /// <summary>
        /// Rebuilds the chart for the current student; it does nothing when the chart, its diagram,
        /// the view model or the current student is missing.
        /// </summary>
        private void InitChart(ChartControl chart)
        {
            if (chart == null)
            {
                return;
            }

            var diagram = (XYDiagram2D)chart.Diagram;
            if (diagram == null)
            {
                return;
            }

            var viewModel = (AllReferencesViewModel)DataContext;
            if (viewModel == null)
            {
                return;
            }

            if (viewModel.CurrentStudent == null)
            {
                return;
            }

            // One series per distinct subject: points for Math, Math and German yield two series,
            // with two bars and one bar.
            var subjects = viewModel.CurrentStudent.ChartPoints.Select(p => p.Subject).Distinct();

            // Old series are cleared first so that moving between students does not pile up
            // series.
            diagram.Series.Clear();

            foreach (var subject in subjects)
            {
                // Each series binds to only that subject's points, with Title as a qualitative
                // argument and Grade as the bar height.
                diagram.Series.Add(new BarSideBySideSeries2D
                {
                    DisplayName = subject,
                    Model = new SimpleBar2DModel(),
                    ArgumentDataMember = "Title",
                    ValueDataMember = "Grade",
                    CrosshairEnabled = false,
                    ArgumentScaleType = ScaleType.Qualitative,
                    BarWidth = 0.3f,
                    DataSource =
                        viewModel.CurrentStudent.ChartPoints.Where(s => s.Subject == subject).ToList()
                });
            }

            chart.DataSource = viewModel.CurrentStudent.ChartPoints;
        }

        /// <summary>
        /// Shows the hovered bar's series name, which is its subject, in a popup at the mouse. The
        /// popup comes from the chart's Tag and the TextBlock from the popup's Tag, so both tags
        /// must be set in XAML.
        /// </summary>
        private void HistoryChartMouseMove(object sender, MouseEventArgs e)
        {
            var chart = (ChartControl)sender;
            var popup = (Popup)chart.Tag;
            var textBlock = (TextBlock)popup.Tag;

            ChartHitInfo hitInfo = chart.CalcHitInfo(e.GetPosition(chart));

            if (hitInfo != null && hitInfo.SeriesPoint != null)
            {
                SeriesPoint point = hitInfo.SeriesPoint;
                textBlock.Text = point.Series.DisplayName;

                popup.Placement = PlacementMode.Mouse;
                popup.IsOpen = true;
                Cursor = Cursors.Hand;
            }
            else
            {
                popup.IsOpen = false;
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Only closes the popup; the cursor set by the mouse move handler is left as it is.
        /// </summary>
        private void HistoryChartMouseLeave(object sender, MouseEventArgs e)
        {
            var chart = (ChartControl)sender;
            var popup = (Popup)chart.Tag;

            popup.IsOpen = false;
        }

        /// <summary>
        /// Redraws the chart for the newly focused student once the chart exists.
        /// </summary>
        private void MainTableView_OnFocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            if (historyChart != null)
            {
                InitChart(historyChart);
            }
        }

        private void HistoryChart_OnInitialized(object sender, EventArgs e)
        {
            historyChart = (ChartControl)sender;
            InitChart(historyChart);
        }

        /// <summary>
        /// Ctrl is passed on only when it is the sole modifier, e.g. Ctrl+Shift passes false;
        /// ExecuteAction still checks the Ctrl keys itself for the copy action.
        /// </summary>
        private void ReasonTextBoxPreviewKeyUp(object sender, KeyEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox != null)
            {
                ExecuteAction(textBox, e.Key, (Keyboard.Modifiers == ModifierKeys.Control));
            }
        }

        /// <summary>
        /// The popup to open is stored in the button's Tag.
        /// </summary>
        private void ActionsButtonClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button != null)
            {
                var popup = button.Tag as Popup;
                if (popup != null)
                {
                    popup.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// Maps the chosen action text to the key that ExecuteAction would get from the keyboard.
        /// The ListBox sits directly in the popup, and its Tag holds the target TextBox.
        /// </summary>
        private void ActionsListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listBox = sender as ListBox;
            if (listBox != null)
            {
                var popup = listBox.Parent as Popup;
                if (popup != null)
                {
                    popup.IsOpen = false;
                }

                if (listBox.SelectedItem != null)
                {
                    var text = (string)listBox.SelectedItem;
                    // "(STRG + F5)" does not also match "(F5)", because there the parenthesis
                    // comes before STRG, so each entry fires one action.
                    if (text.Contains("(STRG + F5)"))
                    {
                        ExecuteAction(listBox.Tag as TextBox, Key.F5, true);
                    }

                    if (text.Contains("(F5)"))
                    {
                        ExecuteAction(listBox.Tag as TextBox, Key.F5);
                    }

                    if (text.Contains("(F6)"))
                    {
                        ExecuteAction(listBox.Tag as TextBox, Key.F6);
                    }

                    if (text.Contains("(F7)"))
                    {
                        ExecuteAction(listBox.Tag as TextBox, Key.F7);
                    }

                    if (text.Contains("(F8)"))
                    {
                        ExecuteAction(listBox.Tag as TextBox, Key.F8);
                    }

                    if (text.Contains("(F9)"))
                    {
                        ExecuteAction(listBox.Tag as TextBox, Key.F9);
                    }

                    if (text.Contains("(STRG + #)"))
                    {
                        ExecuteAction(listBox.Tag as TextBox, Key.Oem2, true);
                    }

                    // Clearing the selection lets the same entry be chosen again; this raises the
                    // event once more with a null item, which only closes the popup.
                    listBox.SelectedItem = null;
                }
            }
        }

        /// <summary>
        /// Picks the text for a key from the current student and inserts it into the TextBox. F5
        /// gives the first name, or the proper name with Ctrl. F6 to F9 give a pronoun chosen by
        /// Gender, with masculine forms only for "m" and feminine forms for any other value, null
        /// included. Ctrl+Oem2 copies the previous student's reason. Nothing is inserted when there
        /// is no current student or the key has no action.
        /// </summary>
        private void ExecuteAction(TextBox textBox, Key key, bool isLeftCtrl = false)
        {
            var viewModel = (AllReferencesViewModel)DataContext;

            if (viewModel != null)
            {
                if (viewModel.CurrentStudent != null)
                {
                    bool showMoreCommentsAreSet = false;
                    bool showMoreCommentsAreNeeded = false;
                    string text = null;

                    if (key == Key.F5)
                    {
                        text = isLeftCtrl ? viewModel.CurrentStudent.ProperName : viewModel.CurrentStudent.FirstName;
                        // F5 is the only action that passes showMoreCommentsAreNeeded as true to
                        // InsertText.
                        showMoreCommentsAreNeeded = true;
                    }

                    if (key == Key.F6)
                    {
                        text = viewModel.CurrentStudent.Gender == "m" ? "Er" : "Sie";
                    }

                    if (key == Key.F7)
                    {
                        text = viewModel.CurrentStudent.Gender == "m" ? "Sein" : "Ihr";
                    }

                    if (key == Key.F8)
                    {
                        text = viewModel.CurrentStudent.Gender == "m" ? "Seine" : "Ihre";
                    }

                    if (key == Key.F9)
                    {
                        text = viewModel.CurrentStudent.Gender == "m" ? "Ihm" : "Ihr";
                    }

                    // Ctrl counts if the caller said so or if either Ctrl key is held now, so a
                    // menu choice and a real key press behave the same.
                    var peek = isLeftCtrl || Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);

                    if (peek)
                    {
                        if (key == Key.Oem2)
                        {
                            // "Previous" means the entry before this one in the Students list. At
                            // index 0, or when the student is not in the list (-1), nothing is
                            // copied and no message appears.
                            int index = viewModel.Students.IndexOf(viewModel.CurrentStudent);
                            if (index > 0)
                            {
                                string value = viewModel.Students[index - 1].Reason;

                                // A blank or whitespace-only reason is not copied; the user gets
                                // an info dialog instead.
                                if (!String.IsNullOrWhiteSpace(value))
                                {
                                    text = value;
                                    showMoreCommentsAreSet = true;
                                }
                                else
                                {
                                    Dialog.ShowInfo("Für den vorigen Schüler ist in der Begründung kein Text eingetragen", null, "Ok", false);
                                }
                            }
                        }
                    }

                    if (text != null)
                    {
                        ReportCardViewModel.InsertText(textBox, text, showMoreCommentsAreNeeded, showMoreCommentsAreSet);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the registration date editor's picker; choosing a date there runs
        /// RegistrationDateEditEditValueChanged.
        /// </summary>
        private void RegistrationDateLinkClick(object sender, RoutedEventArgs e)
        {
            RegistrationDateEdit.ShowPopup();
        }

        /// <summary>
        /// Opens the consultation date editor's picker; choosing a date there runs
        /// ConsultationDateEditEditValueChanged.
        /// </summary>
        private void ConsultationDateLinkClick(object sender, RoutedEventArgs e)
        {
            ConsultationDateEdit.ShowPopup();
        }

        /// <summary>
        /// After confirmation, sets the picked registration date on every student in the list and
        /// saves each one separately. If the user declines, no student is changed and the event is
        /// not marked handled.
        /// </summary>
        private void RegistrationDateEditEditValueChanged(object sender, EditValueChangedEventArgs args)
        {
            RegistrationDateEdit.ClosePopup();

            var date = RegistrationDateEdit.DateTime.ToShortDateString();
            string question = "Anmeldedatum " + date + " für alle Schüler der Klasse setzen?";
            bool confirmed = Dialog.ShowQuestion(question, null, "Setzen", "Nicht setzen", false);
            if (confirmed)
            {
                using (new WaitDialog("Anmeldedatum wird gesetzt...", null, true))
                {
                    foreach (var student in ((AllReferencesViewModel)DataContext).Students)
                    {
                        student.RegistrationDate = RegistrationDateEdit.DateTime;
                        student.Save();
                    }

                    // Refreshes the grid so the new dates show; this happens inside the wait
                    // dialog, which closes when the using block ends.
                    AllReferencesGridControl.RefreshData();
                }

                args.Handled = true;
            }
        }

        /// <summary>
        /// Same flow as the registration date handler, applied to ConsultationDate.
        /// </summary>
        private void ConsultationDateEditEditValueChanged(object sender, EditValueChangedEventArgs args)
        {
            ConsultationDateEdit.ClosePopup();

            var date = ConsultationDateEdit.DateTime.ToShortDateString();
            string question = "Beratungsdatum " + date + " für alle Schüler der Klasse setzen?";
            bool confirmed = Dialog.ShowQuestion(question, null, "Setzen", "Nicht setzen", false);
            if (confirmed)
            {
                using (new WaitDialog("Beratungsdatum wird gesetzt...", null, true))
                {
                    foreach (var student in ((AllReferencesViewModel)DataContext).Students)
                    {
                        student.ConsultationDate = ConsultationDateEdit.DateTime;
                        student.Save();
                    }

                    AllReferencesGridControl.RefreshData();
                }

                args.Handled = true;
            }
        }

    }
}
