/*
 * Builds and drives a DevExpress grid that shows one row per student with name, class, absence and
 * average columns, plus one column per grade or behavior subject. The constructor creates the
 * columns first, then attaches handlers to the StudentGradesViewModel events once a DataContext is
 * set. Through these handlers the view model can rebuild subject columns, restore or save the XML
 * layout, show or hide columns, resize grade columns and batch data updates. Unbound cells such as
 * the row number and the two averages, the custom total summaries and the custom sort of absence
 * values are computed in grid event handlers at the end.
 */
namespace Jalbebex.Ttg.Views
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using DevExpress.Data;
	using DevExpress.Xpf.Core.Serialization;
	using DevExpress.Xpf.Grid;
	using DevExpress.XtraGrid;
	using Jalbebex.Ttg.BusinessLogicLayer.Models;
	using Jalbebex.Ttg.BusinessLogicLayer.VirtualModels;
	using Jalbebex.Ttg.Controls;
	using Jalbebex.Ttg.Dialogs.ViewModels;
	using Jalbebex.Ttg.Engine;
	using Jalbebex.Ttg.Engine.Core;
	using Jalbebex.Ttg.Engine.Extensions;
	using Jalbebex.Ttg.Engine.UI;
	using Jalbebex.Ttg.Engine.UI.ViewModels;
	using Jalbebex.Ttg.Framework;
	using Jalbebex.Ttg.Text.Resources;
	using Jalbebex.Ttg.ViewModels;

	/// <summary>
    /// Interaktionslogik für StudentGradesView.xaml
    /// </summary>
    public partial class StudentGradesView : UserControl
    {
		/// <summary>
		/// Width given to each new subject column, and the lower bound for the shared width set in
		/// RequestResizeGradeColumns.
		/// </summary>
		private const int DefaultColumnWidth = 64;

		public StudentGradesView()
        {
			this.InitializeComponent();

			UserControlExtensions.RemoveDesignTimeResourceDictionary(this);

			// Initialize grid columns.
			this.InitializeColumns();

			// Average and WeightedAverage only count visible grade columns, so a change in the
			// visible column set refreshes the focused row to recompute its unbound values.
			DependencyPropertyDescriptor.FromProperty(GridViewBase.VisibleColumnsProperty, typeof(GridViewBase)).AddValueChanged(this.StudentGradesGridControl.View, this.StudentGradesGridControlVisibleColumnsChanged);

			// OnLayoutUpgrade runs while a saved layout is restored (see RequestLoadLayout) and
			// adds settings that layouts stored under an older version lack.
			DXSerializer.AddLayoutUpgradeHandler(this.StudentGradesGridControl, this.OnLayoutUpgrade);

			// Register to view model events.
			this.DataContextChanged += (sender, args) =>
			{
				// The handlers below close over this instance, so they act on the view model that
				// was the DataContext when they were attached.
				var viewModel = (StudentGradesViewModel)this.DataContext;

				// CloseEditor ends an open cell edit, so a value still being typed reaches the row
				// before the view model saves.
				viewModel.BeforeSave += (s, a) => { this.StudentGradesGridControl.View.CloseEditor(); };

				// Rebuilds the format conditions from the active ones in
				// ConditionManagerViewModel, then picks the colored or uncolored grade style per
				// subject column depending on IsCellColorsEnabled.
				viewModel.Loaded += (s, a) =>
				{
					// Update format conditions
					var manager = new ConditionManagerViewModel(null);
					var view = (TableView)this.StudentGradesGridControl.View;
					try
					{
						// EndDataUpdate sits in finally, so the grid leaves update mode even when
						// a condition fails to convert.
						this.StudentGradesGridControl.BeginDataUpdate();
						view.FormatConditions.Clear();
						foreach (var condition in manager.Conditions)
						{
							if (condition.IsActive)
							{
								var fc = condition.ToDevExpressCondition(this.StudentGradesGridControl);
								view.FormatConditions.Add(fc);
							}
						}
					}
					finally
					{
						// Necessary to visualize updates.
						this.StudentGradesGridControl.EndDataUpdate();
					}

					var isColorEnabled = viewModel.IsCellColorsEnabled;
					foreach (var subject in Subject.Repository)
					{
						// Same subject filter as in Loading and InitializeColumns: the three
						// absence subjects are excluded, and a column exists only for grade
						// subjects and the two behavior subjects.
						if (subject.Title != "Versäumniszeit" &&
							subject.Title != "Unentschuldigt" &&
							subject.Title != "Verspätung")
						{
							if (subject.IsGrade == true || subject.Title == "Arbeitsverhalten" || subject.Title == "Sozialverhalten")
							{
								// FieldName is matched case-insensitively, so "Gx1" also finds a
								// column named "gx1".
								var column = this.StudentGradesGridControl.Columns.FirstOrDefault(c =>
									string.Compare(c.FieldName, subject.Name, StringComparison.OrdinalIgnoreCase) == 0);
								if (column != null)
								{
									column.Style = isColorEnabled
										? (Style)Application.Current.Resources["GradeColumnStyle"]
										: (Style)Application.Current.Resources["NoColorGradeColumnStyle"];
								}
							}
						}
					}
				};

				// Reattaches the student rows and adds columns for subjects that have no column
				// yet, so subjects added after construction appear. Every matching column gets the
				// colored GradeColumnStyle here, which Loaded can replace.
				viewModel.Loading += (s, a) =>
				{
					// Add subjects.
					if (this.StudentGradesGridControl.ItemsSource == null)
					{
						this.StudentGradesGridControl.ItemsSource = viewModel.StudentGrades;
					}

					// Add subject grid columns.
					foreach (var subject in Subject.Repository)
					{
						if (subject.Title != "Versäumniszeit" &&
							subject.Title != "Unentschuldigt" &&
							subject.Title != "Verspätung")
						{
							if (subject.IsGrade == true || subject.Title == "Arbeitsverhalten" || subject.Title == "Sozialverhalten")
							{
								var column = this.StudentGradesGridControl.Columns.FirstOrDefault(c =>
									string.Compare(c.FieldName, subject.Name, StringComparison.OrdinalIgnoreCase) == 0);
								if (column == null)
								{
									// Unlike InitializeColumns, AllowEditing is not set here.
									// Grade subjects become Bound columns and behavior subjects
									// become String unbound columns filled in
									// CustomUnboundColumnData.
									column = new GridColumn()
									{
										FieldName = subject.Name,
										Header = subject.Abbreviation,
										Width = DefaultColumnWidth,
										UnboundType = (subject.IsGrade == true) ? UnboundColumnType.Bound : UnboundColumnType.String,
									};
									// The name is the field name plus a suffix, e.g. "Gx3" gives
									// "Gx3GridColumn", the same scheme InitializeColumns uses.
									column.Name = column.FieldName + "GridColumn";
									this.StudentGradesGridControl.Columns.Add(column);
								}

								column.Style = (Style)Application.Current.Resources["GradeColumnStyle"];
							}
						}
					}

					// Update headers for grades.
					foreach (var subject in Subject.Repository)
					{
						if (subject.Title != "Versäumniszeit" &&
							subject.Title != "Unentschuldigt" &&
							subject.Title != "Verspätung")
						{
							if (subject.IsGrade == true || subject.Title == "Arbeitsverhalten" || subject.Title == "Sozialverhalten")
							{
								// This lookup is exact and case-sensitive, unlike the two above.
								var column = this.StudentGradesGridControl.Columns.FirstOrDefault(c => c.FieldName == subject.Name);
								if (column != null)
								{
									column.Header = subject.Abbreviation;
								}
							}
						}
					}
				};

				// Detaching the source while saving; Loading sets it again when it finds it null.
				viewModel.Saving += (s, a) =>
				{
					// Remove itemssource.
					this.StudentGradesGridControl.ItemsSource = null;
				};

				// Applies a layout only when no other view is preloaded, that is when PreloadView
				// is null or already current. Invalid XML is logged and the current layout stays.
				// Totals are hidden for "Historienansicht", and the format conditions are rebuilt
				// after the restore.
				viewModel.RequestLoadLayout += (s, a) =>
				{
					if (viewModel.PreloadView == null || viewModel.PreloadView == viewModel.CurrentView)
					{
						// Load layout for columns only.
						this.StudentGradesGridControl.BeginDataUpdate();
						try
						{
							this.StudentGradesGridControl.RestoreLayoutFromXml(a.LayoutPath);
						}
						catch (System.Xml.XmlException x)
						{
							// In this case fresh layout will be used.
							Event.LogException(x, true);
						}
						finally
						{
							this.StudentGradesGridControl.EndDataUpdate();
						}

						// Hide total summary for history view.
						if (viewModel.CurrentView == "Historienansicht")
						{
							this.MainTableView.ShowTotalSummary = false;
						}
						else
						{
							this.MainTableView.ShowTotalSummary = true;
						}

						// Update format conditions.
						var manager = new ConditionManagerViewModel(null);
						var view = (TableView)this.StudentGradesGridControl.View;
						try
						{
							this.StudentGradesGridControl.BeginDataUpdate();
							view.FormatConditions.Clear();
							foreach (var condition in manager.Conditions)
							{
								if (condition.IsActive)
								{
									var fc = condition.ToDevExpressCondition(this.StudentGradesGridControl);
									view.FormatConditions.Add(fc);
								}
							}
						}
						finally
						{
							// Necessary to visualize updates.
							this.StudentGradesGridControl.EndDataUpdate();
						}
					}

					// Hide special RowHandle column.
					this.StudentGradesGridControl.Columns.First(c => c.FieldName == "RowHandle").Visible = false;
				};

				// Uses the same guard as RequestLoadLayout, so no layout is written while a
				// different view is still preloaded.
				viewModel.RequestSaveLayout += (s, a) =>
				{
					if (viewModel.PreloadView == null || viewModel.PreloadView == viewModel.CurrentView)
					{
						this.StudentGradesGridControl.SaveLayoutToXml(a.LayoutPath);
					}
				};

				viewModel.RequestShowColumn += (s, a) =>
				{
					// Unknown field names are ignored; matching is exact.
					var column = this.StudentGradesGridControl.Columns.FirstOrDefault(c => c.FieldName == a.FieldName);
					if (column != null)
					{
						column.Visible = true;
					}
				};

				viewModel.RequestHideColumn += (s, a) =>
				{
					var column = this.StudentGradesGridControl.Columns.FirstOrDefault(c => c.FieldName == a.FieldName);
					if (column != null)
					{
						column.Visible = false;
					}
				};

				// Makes all grade-like columns equally wide: columns whose FieldName starts with
				// "Gx" or "Jx", plus Average and WeightedAverage. After best fit, the widest of
				// them sets the width for all. Example: best-fit widths of 40, 72 and 55 give 72
				// to each; if all are below 64, each gets 64.
				viewModel.RequestResizeGradeColumns += (s, a) =>
				{
					// We need to reset to default to get best fit for every column
					foreach (var column in this.StudentGradesGridControl.Columns)
					{
						this.MainTableView.BestFitColumn(column);
					}

					// Get maximum width of all columns
					var maxWidth = 0d;
					foreach (var column in this.StudentGradesGridControl.Columns)
					{
						// Columns without a FieldName are skipped in both passes.
						if (column.FieldName != null)
						{
							if (column.FieldName.StartsWith("Gx") || column.FieldName.StartsWith("Jx") ||
								column.FieldName == "Average" || column.FieldName == "WeightedAverage")
							{
								if (column.ActualWidth > maxWidth) maxWidth = column.ActualWidth;
							}
						}
					}

					if (maxWidth < DefaultColumnWidth) maxWidth = DefaultColumnWidth;

					// Now assign calculated width.
					foreach (var column in this.StudentGradesGridControl.Columns)
					{
						if (column.FieldName != null)
						{
							if (column.FieldName.StartsWith("Gx") || column.FieldName.StartsWith("Jx") ||
								column.FieldName == "Average" || column.FieldName == "WeightedAverage")
							{
								column.Width = 0; // Not sure why we need this.
								column.Width = maxWidth;
							}
						}
					}
				};

				// Lets the view model bracket bulk changes so the grid does not refresh after each
				// single change; the view model must pair each Begin with an End.
				viewModel.BeginDataUpdate += (s, a) => this.StudentGradesGridControl.BeginDataUpdate();
				viewModel.EndDataUpdate += (s, a) => this.StudentGradesGridControl.EndDataUpdate();

				viewModel.RequestExpandAllGroups += (s, a) =>
				{
					this.StudentGradesGridControl.ExpandAllGroups();
				};
			};

			// The behavior columns are found by header, which for subject columns is the subject
			// abbreviation. So the lookup depends on the abbreviations being the full titles or
			// "AV" and "SV".
			this.Loaded += (sender, args) =>
			{
				// Make specific columns read only.
				var arbeitsverhaltenGridColumn = this.StudentGradesGridControl.Columns.FirstOrDefault(c => (string)c.Header == "Arbeitsverhalten" || (string)c.Header == "AV");
				var sozialverhaltenGridColumn = this.StudentGradesGridControl.Columns.FirstOrDefault(c => (string)c.Header == "Sozialverhalten" || (string)c.Header == "SV");
				if (arbeitsverhaltenGridColumn != null) arbeitsverhaltenGridColumn.ReadOnly = true;
				if (sozialverhaltenGridColumn != null) sozialverhaltenGridColumn.ReadOnly = true;

				// Do not forget to open preloaded view!
				var viewModel = (StudentGradesViewModel)this.DataContext;
				// After this assignment PreloadView equals CurrentView, so the guards in
				// RequestLoadLayout and RequestSaveLayout let that view's layout be loaded and
				// saved.
				if (viewModel.PreloadView != null)
				{
					viewModel.CurrentView = viewModel.PreloadView;
				}
			};

			// Workaround to prevent from loosing selection on ctrl + left mouse button.
			this.StudentGradesGridControl.PreviewMouseUp += (s, a) =>
			{
				var control = (GridControl)s;
				// Any mouse-up on the row indicator area selects all rows, whatever modifier keys
				// are held.
				if (((TableView)control.View).CalcHitInfo(a.OriginalSource as DependencyObject).HitTest == TableViewHitTest.RowIndicator)
				{
					control.SelectAll();
				}
			};
		}

		/// <summary>
		/// Each block matches exactly one stored version, so a layout stored as "2" gets only the
		/// summaries of that block, not the changes for "3" or "4". A blank version gets Tendency
		/// and Trend summaries and also the block for "5" at the end. Summaries added here are
		/// Custom and are computed in StudentGradesGridControlCustomSummary.
		/// </summary>
		private void OnLayoutUpgrade(object sender, LayoutUpgradeEventArgs args)
		{
			var grid = (GridControl)sender;
			if (string.IsNullOrWhiteSpace(args.RestoredVersion))
			{
				// Add special summaries.
				grid.TotalSummary.Add(new GridSummaryItem { FieldName = "Tendency", SummaryType = SummaryItemType.Custom });
				grid.TotalSummary.Add(new GridSummaryItem { FieldName = "Trend", SummaryType = SummaryItemType.Custom });
				args.Handled = true;
			}

			if (args.RestoredVersion == "2")
			{
				// Add special summaries.
				grid.TotalSummary.Add(new GridSummaryItem { FieldName = "Request", SummaryType = SummaryItemType.Custom });
				grid.TotalSummary.Add(new GridSummaryItem { FieldName = "Recommendation", SummaryType = SummaryItemType.Custom });
				grid.TotalSummary.Add(new GridSummaryItem { FieldName = "Decision", SummaryType = SummaryItemType.Custom });
				args.Handled = true;
			}

			if (args.RestoredVersion == "3")
			{
				// InitializeColumns always adds these three columns, so they are used here without
				// null checks. Custom sorting and summaries route them to
				// StudentGradesGridControlCustomColumnSort and
				// StudentGradesGridControlCustomSummary, which parse their string values as
				// decimals.
				var absenceColumn = grid.Columns.GetColumnByFieldName("Absence");
				var withoutExcuseColumn = grid.Columns.GetColumnByFieldName("AbsenceWithoutExcuse");
				var delayColumn = grid.Columns.GetColumnByFieldName("Delay");
				absenceColumn.Style = (Style)Application.Current.Resources["DefaultColumnRightAlignmentStyle"];
				withoutExcuseColumn.Style = (Style)Application.Current.Resources["DefaultColumnRightAlignmentStyle"];
				delayColumn.Style = (Style)Application.Current.Resources["DefaultColumnRightAlignmentStyle"];
				absenceColumn.SortMode = ColumnSortMode.Custom;
				withoutExcuseColumn.SortMode = ColumnSortMode.Custom;
				delayColumn.SortMode = ColumnSortMode.Custom;
				foreach (var item in grid.TotalSummary)
				{
					if (item.FieldName == "Absence" || item.FieldName == "AbsenceWithoutExcuse" || item.FieldName == "Delay")
					{
						item.SummaryType = SummaryItemType.Custom;
					}
				}

				args.Handled = true;
			}

			if (args.RestoredVersion == "4")
			{
				// Hide release and exit date.
				var releaseDateColumn = grid.Columns.GetColumnByFieldName("ReleaseDate");
				var exitDateColumn = grid.Columns.GetColumnByFieldName("ExitDate");
				if (releaseDateColumn != null) releaseDateColumn.Visible = false;
				if (exitDateColumn != null) exitDateColumn.Visible = false;
				args.Handled = true;
			}

			// The blank-version case is checked here as well, so layouts without a version also
			// get the tags column pinned left. This block does not set Handled.
			if (string.IsNullOrWhiteSpace(args.RestoredVersion) || args.RestoredVersion == "5")
			{
				// Set maximum fixed except for tags
				var tagsColumn = this.StudentGradesGridControl.Columns.FirstOrDefault(c => c.FieldName == "Tags" || c.FieldName == "ReadableTags");
				if (tagsColumn != null) tagsColumn.Fixed = FixedStyle.Left;
			}
		}

		private void StudentGradesGridControlVisibleColumnsChanged(object sender, EventArgs e)
		{
			// Refreshing the focused row makes the grid query its unbound cells again, so the
			// averages reflect the new column set.
			this.StudentGradesGridControl.RefreshRow(this.StudentGradesGridControl.View.FocusedRowHandle);
		}

		// Initializes columns.
		private void InitializeColumns()
		{
			// The entries are stored in the Tag of the Trend, Request, Recommendation and Decision
			// columns.
			var customListViewModel = new CustomListViewModel("SchoolTypes");
			var types = customListViewModel.Entries;

			// The fixed columns come before the subject columns. Average and WeightedAverage are
			// unbound decimals and RowHandle gets its text from
			// StudentGradesGridControlCustomUnboundColumnData. The absence trio starts with value
			// sorting, which the version 3 upgrade switches to custom sorting.
			var columns = new List<GridColumn>
			{
				new GridColumn()
				{
					// No header and no UnboundType here; its 1-based row number is produced in
					// CustomUnboundColumnData.
					FieldName = "RowHandle",
					Style = (Style)Application.Current.Resources["RowHandleColumnStyle"],
				},
				new GridColumn()
				{
					FieldName = "LastName",
					Header = Strings.LastName,
					Style = (Style)Application.Current.Resources["ReadOnlyColumnStyle"],
				},
				new GridColumn()
				{
					FieldName = "FirstName",
					Header = Strings.FirstName,
					Style = (Style)Application.Current.Resources["ReadOnlyColumnStyle"],
				},
				new GridColumn()
				{
					FieldName = "ProperName",
					Header = "Rufname",
					Style = (Style)Application.Current.Resources["ReadOnlyColumnStyle"],
				},
				new GridColumn()
				{
					FieldName = "StudentName",
					Header = "Schüler",
					Style = (Style)Application.Current.Resources["ReadOnlyColumnStyle"],
				},
				new GridColumn()
				{
					FieldName = "ClassYear",
					Header = "JG",
					Style = (Style)Application.Current.Resources["ReadOnlyColumnStyle"],
				},
				new GridColumn()
				{
					FieldName = "ClassTerm",
					Header = "HJ",
					Style = (Style)Application.Current.Resources["ReadOnlyColumnStyle"],
				},
				new GridColumn()
				{
					FieldName = "ClassName",
					Header = "Klasse",
					Style = (Style)Application.Current.Resources["ReadOnlyColumnStyle"],
				},
				new GridColumn()
				{
					FieldName = "Absence",
					Header = "Fehlzeit",
					SortMode = ColumnSortMode.Value,
					Style = (Style)Application.Current.Resources["DefaultColumnRightAlignmentStyle"],
				},
				new GridColumn()
				{
					FieldName = "AbsenceWithoutExcuse",
					Header = "Unentschuldigt",
					SortMode = ColumnSortMode.Value,
					Style = (Style)Application.Current.Resources["DefaultColumnRightAlignmentStyle"],
				},
				new GridColumn()
				{
					FieldName = "Delay",
					Header = "Verspätung",
					SortMode = ColumnSortMode.Value,
					Style = (Style)Application.Current.Resources["DefaultColumnRightAlignmentStyle"],
				},
				new GridColumn()
				{
					FieldName = "Gender",
					Header = Strings.Gender,
					Style = (Style)Application.Current.Resources["ReadOnlyColumnStyle"],
				},
				new GridColumn()
				{
					FieldName = "Average",
					Header = "ø",
					UnboundType = UnboundColumnType.Decimal,
					Style = (Style)Application.Current.Resources["AverageColumnStyle"],
				},
				new GridColumn()
				{
					FieldName = "WeightedAverage",
					Header = "ø gew.",
					UnboundType = UnboundColumnType.Decimal,
					Style = (Style)Application.Current.Resources["AverageColumnStyle"],
				},
				new GridColumn()
				{
					FieldName = "ReadableTags",
					Header = "Markierungen",
					Style = (Style)Application.Current.Resources["ReadOnlyColumnStyle"],
					Fixed = FixedStyle.Left,
				},
			};

			// Schools with IsPrimarySchoolLowerSaxony get the five recommendation columns, whose
			// totals are counted as text in CustomSummary; all others get the release and exit
			// date columns instead.
			if (Schools.IsPrimarySchoolLowerSaxony)
			{
				columns.Add(new GridColumn()
				{
					FieldName = "Tendency",
					Header = "Tendenz",
					Style = (Style)Application.Current.Resources["ReadOnlyColumnStyle"],
				});
				columns.Add(new GridColumn()
				{
					FieldName = "Trend",
					Header = Strings.Trend,
					Tag = types,
					Style = (Style)Application.Current.Resources["ReadOnlyColumnStyle"],
				});
				columns.Add(new GridColumn()
				{
					FieldName = "Request",
					Header = Strings.Request,
					Tag = types,
					Style = (Style)Application.Current.Resources["ReadOnlyColumnStyle"],
				});
				columns.Add(new GridColumn()
				{
					FieldName = "Recommendation",
					Header = Strings.Recommendation,
					Tag = types,
					Style = (Style)Application.Current.Resources["ReadOnlyColumnStyle"],
				});
				columns.Add(new GridColumn()
				{
					FieldName = "Decision",
					Header = "Elternentscheidung",
					Tag = types,
					Style = (Style)Application.Current.Resources["ReadOnlyColumnStyle"],
				});
			}
			else
			{
				columns.Add(new GridColumn()
				{
					FieldName = "ReleaseDate",
					Header = "Entlassdatum",
					Style = (Style)Application.Current.Resources["DateTimeColumnStyle"],
				});
				columns.Add(new GridColumn()
				{
					FieldName = "ExitDate",
					Header = "Abgangsdatum",
					Style = (Style)Application.Current.Resources["DateTimeColumnStyle"],
				});
			}

			// The subject columns end the list. Grade subjects are Bound and editable; the two
			// behavior subjects are String unbound and not editable, and their values come from
			// WorkHabits and SocialHabits.
			foreach (var subject in Subject.Repository)
			{
				if (subject.Title != "Versäumniszeit" &&
					subject.Title != "Unentschuldigt" &&
					subject.Title != "Verspätung")
				{
					if (subject.IsGrade == true || subject.Title == "Arbeitsverhalten" || subject.Title == "Sozialverhalten")
					{
						var column = new GridColumn
						{
							FieldName = subject.Name,
							Header = subject.Abbreviation,
							Width = DefaultColumnWidth,
							UnboundType = (subject.IsGrade == true) ? UnboundColumnType.Bound : UnboundColumnType.String,
							AllowEditing = (subject.IsGrade == true) ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False,
							Style = (Style)Application.Current.Resources["GradeColumnStyle"],
						};

						columns.Add(column);
					}
				}
			}

			// None of these columns sets AllowResizing, so the check lets each of them get its
			// FieldName plus "GridColumn" as its name.
			foreach (var column in columns)
			{
				if (column.AllowResizing != DevExpress.Utils.DefaultBoolean.False)
				{
					column.Name = column.FieldName + "GridColumn";
				}

				this.StudentGradesGridControl.Columns.Add(column);
			}

			// Workaround: Does not work automatically.
			var gridColumn = this.StudentGradesGridControl.Columns["ClassYear"];
			if (gridColumn != null)
			{
				gridColumn.AllowSorting = DevExpress.Utils.DefaultBoolean.False;
			}

			// Workaround: Does not work automatically.
			var gridColumn2 = this.StudentGradesGridControl.Columns["Term"];
			if (gridColumn2 != null)
			{
				gridColumn2.AllowSorting = DevExpress.Utils.DefaultBoolean.False;
			}
		}

		private void ListViewsButtonClick(object sender, RoutedEventArgs e)
		{
			// Open views list.
			this.ListViewsPopup.IsOpen = true;
		}

		/// <summary>
		/// Any selection in the list of views closes the popup that ListViewsButtonClick opened.
		/// </summary>
		private void AvailableViewsListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Close views list.
			this.ListViewsPopup.IsOpen = false;
		}

		/// <summary>
		/// Fills unbound cells only when the grid reads a value. RowHandle shows the row handle
		/// plus one, so handle 0 shows "1". The averages are formatted with two decimals, e.g. 2.5
		/// becomes "2.50" with the current culture's separator.
		/// </summary>
		private void StudentGradesGridControlCustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
		{
			if (e.Column != null && e.IsGetData)
			{
				if (e.Column.FieldName == "RowHandle")
				{
					var rowHandle = this.StudentGradesGridControl.GetRowHandleByListIndex(e.ListSourceRowIndex);
					e.Value = (rowHandle + 1).ToString();
				}

				if (e.Column.FieldName == "Average")
				{
					// Calculate average over visible grade columns.
					e.Value = this.CalculateAverage(e).ToString("F2");
				}

				if (e.Column.FieldName == "WeightedAverage")
				{
					// Calculate weighted average over visible grade columns.
					e.Value = this.CalculateWeightedAverage(e).ToString("F2");
				}

				// The behavior columns are matched by header and read straight from the
				// ItemsSource list at ListSourceRowIndex, which needs ItemsSource to be an IList
				// of StudentGrades in list order.
				if ((string)e.Column.Header == "Arbeitsverhalten" || (string)e.Column.Header == "AV")
				{
					// Workaround: e.ListSourceRowIndex is set to 0 after filtering took place and caused wrong tooltip.
					var rows = (System.Collections.Generic.IList<StudentGrades>)this.StudentGradesGridControl.ItemsSource;
					if (rows != null)
					{
						var row = rows[e.ListSourceRowIndex];
						e.Value = row.WorkHabits;
					}
				}

				if ((string)e.Column.Header == "Sozialverhalten" || (string)e.Column.Header == "SV")
				{
					// Workaround: e.ListSourceRowIndex is set to 0 after filtering took place and caused wrong tooltip.
					var rows = (System.Collections.Generic.IList<StudentGrades>)this.StudentGradesGridControl.ItemsSource;
					if (rows != null)
					{
						var row = rows[e.ListSourceRowIndex];
						e.Value = row.SocialHabits;
					}
				}
			}
		}

		/// <summary>
		/// Averages the visible, ungrouped Bound columns whose field starts with "Gx" in the
		/// current row. Cells that are null or that GetGrade cannot read are left out. If GetGrade
		/// yields 2 and 3, the result is 5 / 2 = 2.5. With no usable grade it returns total, which
		/// is zero then.
		/// </summary>
		private decimal CalculateAverage(GridColumnDataEventArgs args)
		{
			var sum = 0.0M;
			var total = 0.0M;

			foreach (var column in this.StudentGradesGridControl.Columns)
			{
				if (column.UnboundType == UnboundColumnType.Bound &&
				    column.Visible &&
				    column.VisibleIndex >= 0 &&
				    column.GroupIndex < 0 &&
				    column.FieldName.StartsWith("Gx"))
				{
					var cellValue = args.GetListSourceFieldValue(column.FieldName);
					if (cellValue != null)
					{
						// We have to convert things like 1+ or 1- to 1.
						var grade = GradeToColorConverter.GetGrade(cellValue.ToString());
						if (grade != null)
						{
							sum += grade.Value;
							total += 1.0M;
						}
					}
				}
			}

			if (total != 0.0M)
			{
				return sum / total;
			}

			return total;
		}

		/// <summary>
		/// Like CalculateAverage, but each grade is weighted by the Weight of the subject with the
		/// same Name; with no such subject the weight is 1. Cells with a weight of zero or less are
		/// left out. Grades 2 with weight 2 and 4 with weight 1 give (4 + 4) / 3 = 2.67 once
		/// formatted. The subject lookup runs for each column of each row.
		/// </summary>
		private decimal CalculateWeightedAverage(GridColumnDataEventArgs args)
		{
			var sum = 0.0M;
			var total = 0.0M;

			foreach (var column in this.StudentGradesGridControl.Columns)
			{
				if (column.UnboundType == UnboundColumnType.Bound &&
					column.Visible &&
					column.VisibleIndex >= 0 &&
					column.GroupIndex < 0 &&
					column.FieldName.StartsWith("Gx"))
				{
					var cellValue = args.GetListSourceFieldValue(column.FieldName);
					if (cellValue != null)
					{
						// We have to convert things like 1+ or 1- to 1.
						var grade = GradeToColorConverter.GetGrade(cellValue.ToString());

						var weight = Subject.Repository.FirstOrDefault(s => s.Name == column.FieldName)?.Weight ?? 1.0M;

						if (grade != null && weight > 0.0M)
						{
							sum += grade.Value * weight;
							total += weight;
						}
					}
				}
			}

			if (total != 0.0M)
			{
				return sum / total;
			}

			return total;
		}

		/// <summary>
		/// Computes only total summaries and only when a view model with a current school class
		/// exists. Counts and sums run over all rows of viewModel.StudentGrades, not only the rows
		/// left after filtering.
		/// </summary>
		private void StudentGradesGridControlCustomSummary(object sender, CustomSummaryEventArgs e)
		{
			var viewModel = (StudentGradesViewModel)this.DataContext;

			if (e.IsTotalSummary)
			{
				if (e.Item is GridSummaryItem gridSummaryItem)
				{
					if (viewModel != null && viewModel.CurrentSchoolClass != null)
					{
						if (gridSummaryItem.FieldName == "Tendency" || gridSummaryItem.FieldName == "Trend" || gridSummaryItem.FieldName == "Request" ||
							gridSummaryItem.FieldName == "Recommendation" || gridSummaryItem.FieldName == "Decision")
						{
							// Counts each non-blank value. Keys are padded to the longest key and
							// counts to two characters, one line per key in sorted order. Example:
							// "A" three times and "BB" once give " A =  3" and "BB =  1". With no
							// values the total is an empty string.
							var dictionary = new System.Collections.Generic.Dictionary<string, int>();
							foreach (var sg in viewModel.StudentGrades)
							{
								string s = null;
								if (gridSummaryItem.FieldName == "Tendency") s = sg.Tendency;
								if (gridSummaryItem.FieldName == "Trend") s = sg.Trend;
								if (gridSummaryItem.FieldName == "Request") s = sg.Request;
								if (gridSummaryItem.FieldName == "Recommendation") s = sg.Recommendation;
								if (gridSummaryItem.FieldName == "Decision") s = sg.Decision;

								if (!string.IsNullOrWhiteSpace(s))
								{
									if (dictionary.ContainsKey(s))
									{
										dictionary[s] = dictionary[s] + 1;
									}
									else
									{
										dictionary.Add(s, 1);
									}
								}
							}

							var sb = new System.Text.StringBuilder();
							var max = dictionary.Count > 0 ? dictionary.Max(p => p.Key.Length) : 0;
							foreach (var pair in dictionary.OrderBy(p => p.Key))
							{
								if (sb.Length > 0) sb.Append(Environment.NewLine);
								sb.AppendFormat("{0} = {1}", pair.Key.PadLeft(max), pair.Value.ToString().PadLeft(2));
							}

							e.TotalValue = sb.ToString();
						}

						if (gridSummaryItem.FieldName == "Absence")
						{
							// Values that decimal.TryParse cannot read with the current culture,
							// including null, add zero; the sum is shown with two decimals.
							var total = 0.0M;
							foreach (var sg in viewModel.StudentGrades)
							{
								if (!decimal.TryParse(sg.Absence, out var value))
								{
									value = 0.0M;
								}

								total += value;
							}

							e.TotalValue = total.ToString("F2");
						}

						if (gridSummaryItem.FieldName == "AbsenceWithoutExcuse")
						{
							var total = 0.0M;
							foreach (var sg in viewModel.StudentGrades)
							{
								if (!decimal.TryParse(sg.AbsenceWithoutExcuse, out var value))
								{
									value = 0.0M;
								}

								total += value;
							}

							e.TotalValue = total.ToString("F2");
						}

						if (gridSummaryItem.FieldName == "Delay")
						{
							var total = 0.0M;
							foreach (var sg in viewModel.StudentGrades)
							{
								if (!decimal.TryParse(sg.Delay, out var value))
								{
									value = 0.0M;
								}

								total += value;
							}

							e.TotalValue = total.ToString("F2");
						}
					}
				}
			}
		}

		/// <summary>
		/// Runs for columns whose SortMode is Custom, which the version 3 upgrade sets for the
		/// absence trio. Both values are parsed as decimals, and non-string or unreadable values
		/// count as zero, so they sort with zero values.
		/// </summary>
		private void StudentGradesGridControlCustomColumnSort(object sender, CustomColumnSortEventArgs args)
		{
			var absenceColumn = this.StudentGradesGridControl.Columns.GetColumnByFieldName("Absence");
			var withoutExcuseColumn = this.StudentGradesGridControl.Columns.GetColumnByFieldName("AbsenceWithoutExcuse");
			var delayColumn = this.StudentGradesGridControl.Columns.GetColumnByFieldName("Delay");

			if (args.Column == absenceColumn || args.Column == withoutExcuseColumn || args.Column == delayColumn)
			{
				if (!decimal.TryParse(args.Value1 as string, out var value1))
				{
					value1 = 0.0M;
				}

				if (!decimal.TryParse(args.Value2 as string, out var value2))
				{
					value2 = 0.0M;
				}

				args.Result = value1.CompareTo(value2);
			}
		}
	}
}
