/*
 * Code-behind for a view whose DevExpress grid lists text modules. When the DataContext becomes a
 * TextModuleSelectionViewModel, that view model's data-update start and completion events are tied
 * to the grid's BeginDataUpdate and EndDataUpdate. Column widths are set again on load and on
 * every resize. Double-clicking a row runs the view model's CloseCommand, and an unbound
 * "RowHandle" column shows a row number.
 */
using System.Collections.Generic;
using System.Linq;
using Jalbebex.Ttg.Engine;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.ViewModels;
using DevExpress.Xpf.Grid;
using System.Windows.Controls;
using System.Windows.Input;

namespace Jalbebex.Ttg.Views
{
	public partial class TextModuleSelectionView
	{
		public TextModuleSelectionView()
		{
			InitializeComponent();

			DataContextChanged += (sender, args) =>
			{
				// A non-null DataContext of another type makes this cast throw; each new non-null
				// view model gets its own pair of handlers.
				var viewModel = (TextModuleSelectionViewModel)DataContext;
				if (viewModel == null)
					return;
				viewModel.DataUpdatingStarted += (s, a) => TextModulesGridControl.BeginDataUpdate();
				viewModel.DataUpdatingCompleted += (s, a) => TextModulesGridControl.EndDataUpdate();
			};

			Loaded += (s, e) => SetColumnSize();
			SizeChanged += (s, e) => SetColumnSize();
		}

		public List<int> FavoriteValues
		{
			get { return new List<int>(new[] { 0, 1, 2, 3, 4, 5 }); }
		}

		private void SetColumnSize()
		{
			var numberColumn = TextModulesGridControl.Columns.Where(c => c.FieldName == "Number").FirstOrDefault();
			var textModuleColumn = TextModulesGridControl.Columns.Where(c => c.FieldName == "Text").FirstOrDefault();
			// Both columns must be defined in the grid with exactly these field names.
			Release.Require(numberColumn != null, null);
			Release.Require(textModuleColumn != null, null);

			numberColumn.Width = 60;
			// The text column fills what the number column leaves, minus a 20-unit margin; e.g.
			// view width 500 and number column 60 give 420.
			textModuleColumn.Width = TextModulesGridControl.View.ActualWidth - numberColumn.ActualWidth - 20;
			numberColumn.AllowResizing = DevExpress.Utils.DefaultBoolean.True;
			textModuleColumn.AllowResizing = DevExpress.Utils.DefaultBoolean.True;
			numberColumn.AllowColumnFiltering = DevExpress.Utils.DefaultBoolean.True;
			textModuleColumn.AllowColumnFiltering = DevExpress.Utils.DefaultBoolean.True;
		}

		protected override void OnPreviewMouseDoubleClick(MouseButtonEventArgs e)
		{
			// A double-click outside any row keeps its default handling; on a row it is consumed
			// and CloseCommand runs if present.
			if (MainTableView.GetRowHandleByMouseEventArgs(e) == DevExpress.Xpf.Grid.GridControl.InvalidRowHandle)
			{
				base.OnPreviewMouseDoubleClick(e);
				return;
			}
			e.Handled = true;
			var viewModel = (TextModuleSelectionViewModel)DataContext;
			viewModel?.CloseCommand?.Execute(null);
		}

		private void TextModulesGridControlCustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
		{
			if (e.Column != null && e.Column.FieldName == "RowHandle" && e.IsGetData)
			{
				// The row handle follows the grid's displayed order, so handle 0 shows "1".
				var rowHandle = TextModulesGridControl.GetRowHandleByListIndex(e.ListSourceRowIndex);
				e.Value = (rowHandle + 1).ToString();
			}
		}
	}
}
