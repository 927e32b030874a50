/*
 * Code-behind for a DevExpress grid of subjects whose class-year columns follow the view model's
 * year range. On load, and whenever the view model raises MinMaxClassYearChanged, UpdateColumns
 * rebuilds the column order. Editor and cell events apply editing rules, and moving the focused
 * row raises PropertyChanged for Tags so bindings read it again.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Grid;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.ViewModels;

namespace Jalbebex.Ttg.Views
{
	/// <summary>
	/// Interaction logic for SubjectAssignmentView.xaml
	/// </summary>
	public partial class SubjectAssignmentView : INotifyPropertyChanged
	{
		/// <summary>
		/// Every distinct tag across all subjects in the repository, sorted, and recomputed on each
		/// read.
		/// </summary>
		public IList<string> Tags => Subject.Repository.SelectMany(s => s.GetAllTags()).Distinct().OrderBy(t => t).ToList();

		public SubjectAssignmentView()
		{
			InitializeComponent();

			Loaded += (s, a) =>
			{
				if (SubjectsSetComboBox.Items.Count > 0)
				{
					SubjectsSetComboBox.SelectedIndex = 0;
				}

				UpdateColumns();
			};

			// The old view model is unsubscribed before the new one is subscribed, so a replaced
			// view model no longer triggers column updates.
			DataContextChanged += (s, a) =>
			{
				var viewModel = a.OldValue as SubjectAssignmentViewModel;

				if (viewModel != null)
				{
					viewModel.MinMaxClassYearChanged -= OnMinMaxClassYearChanged;
				}

				viewModel = a.NewValue as SubjectAssignmentViewModel;

				if (viewModel != null)
				{
					viewModel.MinMaxClassYearChanged += OnMinMaxClassYearChanged;
				}
			};
		}

		private void OnMinMaxClassYearChanged(object sender, System.EventArgs args)
		{
			UpdateColumns();
		}

		private void SubjectsTableViewShowingEditor(object sender, ShowingEditorEventArgs e)
		{
			var viewModel = (SubjectAssignmentViewModel)DataContext;

			if (viewModel != null)
			{
				if (e.Column.FieldName == "Title")
				{
					// Blocks the title editor for a subject that is not editable, while other
					// columns stay editable.
					if (viewModel.CurrentSubject.IsEditable == false)
					{
						e.Cancel = true;
					}
				}
			}
		}

		private void SubjectsTableViewCellValueChanging(object sender, CellValueChangedEventArgs e)
		{
			if (e.Column != null && e.Column.FieldName == "IsCoreSubject" && e.Row != null && ((bool)e.Value))
			{
				var subject = (Subject)e.Row;

				// Marking a subject as core while its weight is 0 gives it a default weight of
				// 1.0, and a nonzero weight is kept.
				if (subject.Weight == 0)
				{
					subject.Weight = 1.0m;
				}
			}
		}

		private void UpdateColumns()
		{
			var viewModel = (SubjectAssignmentViewModel)DataContext;
			var visibleIndex = -1;

			SubjectsGridControl.BeginInit();
			TitleGridColumn.VisibleIndex = ++visibleIndex;
			AbbreviationGridColumn.VisibleIndex = ++visibleIndex;
			SpaceGridColumn1.VisibleIndex = ++visibleIndex;

			// Class years 0 to 13 each have a column named IsVisible plus the year. Only the years
			// from MinClassYear to MaxClassYear are shown, numbered one after another after the
			// three leading columns. With Min 5 and Max 10, years 5 to 10 get visible indices 3 to
			// 8, and the trailing spacer, tags and spacer columns get 9, 10 and 11.
			for (var classYear = 0; classYear <= 13; classYear++)
			{
				var isVisible = classYear >= viewModel.MinClassYear && classYear <= viewModel.MaxClassYear;
				var name = "IsVisible" + classYear;
				SubjectsGridControl.Columns[name].Visible = isVisible;

				if (isVisible)
				{
					SubjectsGridControl.Columns[name].VisibleIndex = ++visibleIndex;
				}
			}

			SpaceGridColumn2.VisibleIndex = ++visibleIndex;
			TagsGridColumn.VisibleIndex = ++visibleIndex;
			SpaceGridColumn3.VisibleIndex = ++visibleIndex;
			TagsGridColumn.Visible = true;
			SubjectsGridControl.EndInit();
		}

        public event PropertyChangedEventHandler PropertyChanged;
        private void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void SubjectsTableView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            RaisePropertyChanged("Tags");
        }

		private void SubjectsGridControl_OnCustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
		{
			if (e.Column != null && e.Column.FieldName == "RowHandle")
			{
				if (e.IsGetData)
				{
					// Shows the row handle plus one as a row number, so handle 0 is displayed as
					// "1".
					int visibleIndex = this.SubjectsGridControl.GetRowHandleByListIndex(e.ListSourceRowIndex);

					e.Value = (visibleIndex + 1).ToString();
				}
			}
		}
	}
}
