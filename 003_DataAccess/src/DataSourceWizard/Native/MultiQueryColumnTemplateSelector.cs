/*
 * Picks the grid cell template for a multi-query row based on the actions that row allows.
 */
namespace DevExpress.Xpf.DataAccess.DataSourceWizard.Native {
	using System.Windows;
	using System.Windows.Controls;
	using DevExpress.DataAccess.Wizard.Presenters;
	using DevExpress.Mvvm.Native;
	using DevExpress.Xpf.Grid;

	public class MultiQueryColumnTemplateSelector : DataTemplateSelector {
		public DataTemplate QueriesCollectionTemplate { get; set; }
		public DataTemplate QueryTemplate { get; set; }

		public override DataTemplate SelectTemplate(object item, DependencyObject container) {
			var cell = item as EditGridCellData;
			// With runs the lambda only for a non-null cell, so an item that is not a cell, or
			// whose row is not a MultiQueryItem, gets no template. Query collection management is
			// checked before single query management, so a row allowing both gets the collection
			// template.
			var data = cell.With(x => x.RowData.Row as MultiQueryItem);
			if(data == null)
				return null;
			if(data.Actions.HasFlag(MultiQueryItemActions.ManageQueryCollection))
				return QueriesCollectionTemplate;
			if(data.Actions.HasFlag(MultiQueryItemActions.ManageQuery))
				return QueryTemplate;
			return base.SelectTemplate(item, container);
		}
	}
}
