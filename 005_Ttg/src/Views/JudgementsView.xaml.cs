/*
 * Code-behind for the judgements grid. It regroups rows by student or subject and stores that
 * choice in AppConfig, follows view model events to bind, unbind and save data and layout, and
 * numbers rows in an unbound column. Event wiring moves with the DataContext, so only the current
 * view model drives the grid.
 */
using DevExpress.Xpf.Grid;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.ViewModels;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml;


namespace Jalbebex.Ttg.Views
{

	public partial class JudgementsView : UserControl
	{

		public JudgementsView()
		{
			InitializeComponent();

			JudgementsGridControl.Loaded += (s, a) =>
			{
				// Uses the last stored grouping, or student name if none is stored yet.
				var fieldName = (string)AppConfig.GetValue("JudgementsViewModel.GroupBy") ?? "Schülername";
				GroupBy(fieldName);
			};
			DataContextChanged += OnDataContextChanged;
			JudgementsGridControl.PreviewMouseUp += (s, a) => 
			{
				var gridControl = (GridControl)s;
				// A click on the row indicator area selects every row.
				if (((TableView)gridControl.View).CalcHitInfo(a.OriginalSource as DependencyObject).HitTest == TableViewHitTest.RowIndicator)
				{
					gridControl.SelectAll();
				}
			};
		}

		void GroupBy(string fieldName)
		{
			// Grouping is cleared first, so at most one grouping level is ever active.
			JudgementsGridControl.ClearGrouping();
			var column = JudgementsGridControl.Columns.FirstOrDefault(c => c.FieldName == fieldName);
			// An unknown field name leaves the grid ungrouped rather than failing.
			if (column == null)
			{
				return;
			}
			column.GroupIndex = 0;
			JudgementsGridControl.ExpandAllGroups();
		}


		#region DataContext changes

		void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
		{
			var oldViewModel = args.OldValue as JudgementsViewModel;
			var newViewModel = args.NewValue as JudgementsViewModel;

			// Unhooking the old view model stops it from still driving this grid after the
			// DataContext changes.
			if (oldViewModel != null)
			{
				oldViewModel.BeforeSave -= BeforeSave;
				oldViewModel.Loading -= Loading;
				oldViewModel.Saving -= Saving;
				oldViewModel.RequestLoadLayout -= RequestLoadLayout;
				oldViewModel.RequestSaveLayout -= RequestSaveLayout;
			}
			if (newViewModel != null)
			{
				newViewModel.BeforeSave += BeforeSave;
				newViewModel.Loading += Loading;
				newViewModel.Saving += Saving;
				newViewModel.RequestLoadLayout += RequestLoadLayout;
				newViewModel.RequestSaveLayout += RequestSaveLayout;
			}
		}

		void BeforeSave(object s, System.EventArgs args)
		{
			// Closes the active cell editor so an edit still in progress is dealt with before the
			// save.
			JudgementsGridControl.View.CloseEditor();
		}

		void Loading(object sender, System.EventArgs args)
		{
			// Binds only when unbound; Saving clears ItemsSource, so the next Loading binds the
			// students again.
			if (JudgementsGridControl.ItemsSource == null)
			{
				var viewModel = DataContext as JudgementsViewModel;
				JudgementsGridControl.ItemsSource = viewModel?.Students;
			}
		}

		void Saving(object sender, System.EventArgs args)
		{
			JudgementsGridControl.ItemsSource = null;
		}

		void RequestLoadLayout(object sender, LayoutEventArgs args)
		{
			try
			{
				JudgementsGridControl.RestoreLayoutFromXml(args.LayoutPath);
			}
			catch (XmlException ex)
			{
				// A malformed layout file is logged and the current layout is kept; other
				// exceptions propagate.
				Event.LogException(ex, true);
			}
		}

		void RequestSaveLayout(object sender, LayoutEventArgs args)
		{
			JudgementsGridControl.SaveLayoutToXml(args.LayoutPath);
		}

		#endregion


		void ListViewsButtonClick(object sender, RoutedEventArgs args)
		{
			ListViewsPopup.IsOpen = true;
		}

		void AvailableViewsListBoxSelectionChanged(object sender, SelectionChangedEventArgs args)
		{
			ListViewsPopup.IsOpen = false;
		}

		void GroupByStudentHyperlinkClick(object sender, RoutedEventArgs args)
		{
			GroupBy("Schülername");
			// Storing the choice makes the grid open with this grouping the next time it loads.
			AppConfig.SetValue("JudgementsViewModel.GroupBy", "Schülername");
		}

		void GroupBySubjectHyperlinkClick(object sender, RoutedEventArgs args)
		{
			GroupBy("Fach");
			AppConfig.SetValue("JudgementsViewModel.GroupBy", "Fach");
		}

		void JudgementsGridControlCustomUnboundColumnData(object sender, GridColumnDataEventArgs args)
		{
			if (args.Column != null && args.IsGetData && args.Column.FieldName == "RowHandle")
			{
				// Maps the source index to the grid's row handle, so numbers follow the grid's row
				// order; handle 0 shows as "1".
				int row = JudgementsGridControl.GetRowHandleByListIndex(args.ListSourceRowIndex);
				args.Value = (row + 1).ToString();
			}
		}
	}

}
