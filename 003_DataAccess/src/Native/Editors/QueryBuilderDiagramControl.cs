/*
 * Hosts a query builder diagram in which table containers hold column items and connectors link
 * columns. The constructor sets up editor routing strategies, a delete handler and a selection
 * filter, and the filter keeps the selection to either columns only or at most one other item.
 * Context menus, deletion and drag-and-drop all turn the selected diagram item into a table name,
 * column ids or a relation, and then call commands or methods on View. Dropping a single table
 * container where no target accepts it removes that table. Dropping a TableDataItem on the control
 * adds a table by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DevExpress.Diagram.Core.Routing;
using DevExpress.Diagram.Core;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Diagram;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.DataAccess.UI.Localization;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using ResizeMode = DevExpress.Diagram.Core.ResizeMode;
namespace DevExpress.Xpf.DataAccess.Native.Editors {
	public class QueryBuilderDiagramControl : DiagramControl {
		public static readonly DependencyProperty ViewProperty;
		/// <summary>
		/// Registers View as a dependency property whose default value is null.
		/// </summary>
		static QueryBuilderDiagramControl() {
			DependencyPropertyRegistrator<QueryBuilderDiagramControl>.New()
				.Register(diagram => diagram.View, out ViewProperty, (DevExpress.Xpf.DataAccess.QueryBuilder.DiagramQueryBuilderView)null);
		}
		public QueryBuilderDiagramControl() {
			// Replaces the default routing for right-angle and curved connectors with the editor's
			// own strategies.
			RegisterRoutingStrategy(ConnectorType.RightAngle, EditorDiagramRoutingStrategy.Instance);
			RegisterRoutingStrategy(ConnectorType.Curved, EditorCurvedRoutingStrategy.Instance);
			Commands.RegisterHandlers(registrator => {
				registrator.RegisterHandler(DiagramCommandsBase.DeleteCommand, DeleteItem, CanDeleteItem);
			}, false);
			// Attached for the control's whole lifetime, so that every selection change passes
			// through OnSelectionChanged.
			SelectionChanged += OnSelectionChanged;
		}
		protected class QueryBuilderDiagramController : DiagramController {
			public QueryBuilderDiagramController(QueryBuilderDiagramControl diagram)
				: base(diagram) {
			}
			/// <summary>
			/// The All check is also true for an empty selection, so in that case only None and
			/// ScaleSingle are offered as well.
			/// </summary>
			internal override IEnumerable<ResizeMode> GetSelectionResizeModes() {
				if(SelectedItems.All(x => x is QueryBuilderTableDiagramContainer))
					return new[] { ResizeMode.None, ResizeMode.ScaleSingle };
				return base.GetSelectionResizeModes();
			}
		}
		public DevExpress.Xpf.DataAccess.QueryBuilder.DiagramQueryBuilderView View {
			get { return (DevExpress.Xpf.DataAccess.QueryBuilder.DiagramQueryBuilderView)GetValue(ViewProperty); }
			set { SetValue(ViewProperty, value); }
		}
		protected override IEnumerable<IBarManagerControllerAction> CreateContextToolBar() {
			return null;
		}
		/// <summary>
		/// The menu depends only on the kind of PrimarySelection, and any other kind yields no
		/// items. Without a View the menu is empty, because every item calls into it.
		/// </summary>
		protected override IEnumerable<IBarManagerControllerAction> CreateContextMenu() {
			if(View == null)
				yield break;
			if(PrimarySelection is QueryBuilderTableDiagramContainer) {
				var table = (DevExpress.Xpf.DataAccess.QueryBuilder.QueryBuilderTable)((FrameworkElement)PrimarySelection).DataContext;
				var renameTable = new DevExpress.Xpf.Bars.BarButtonItem {
					Content = DataAccessUILocalizer.GetString(DataAccessUIStringId.QueryBuilder_Rename),
					Command = View.RenameTableCommand,
					CommandParameter = table.Name
				};
				yield return renameTable;
				var removeTable = new DevExpress.Xpf.Bars.BarButtonItem {
					Content = DataAccessUILocalizer.GetString(DataAccessUIStringId.QueryBuilder_Delete),
					Command = View.RemoveTableCommand,
					CommandParameter = table.Name
				};
				yield return removeTable;
			} else if(PrimarySelection is QueryBuilderColumnDiagramItem) {
				// These casts assume that every selected item is a column, which
				// OnSelectionChanged keeps true whenever a column is selected. The query is lazy
				// and is enumerated again by ids and by the Any check.
				var columns = SelectedItems.Select(x => (DevExpress.Xpf.DataAccess.QueryBuilder.QueryBuilderColumn)((FrameworkElement)x).DataContext);
				var column = (DevExpress.Xpf.DataAccess.QueryBuilder.QueryBuilderColumn)((FrameworkElement)PrimarySelection).DataContext;
				var ids = columns.Select(x => x.Id).ToArray();
				// A single selected column with a null or empty Name suppresses the whole menu.
				if(columns.Any(x => string.IsNullOrEmpty(x.Name)))
					yield break;
				var addToSelect = new DevExpress.Xpf.Bars.BarButtonItem {
					Content = DataAccessUILocalizer.GetString(DataAccessUIStringId.QueryBuilder_AddToSelect),
					Command = View.SelectItemsCommand,
					CommandParameter = ids
				};
				// Visibility follows only the primary column's Selected flag, while the command
				// acts on all ids. For example, if the primary column is unselected, only "add" is
				// shown, even when other chosen columns are already selected.
				BindingOperations.SetBinding(addToSelect, BarButtonItem.IsVisibleProperty, new System.Windows.Data.Binding("Selected") { Source = column, Converter = new DevExpress.Mvvm.UI.BooleanNegationConverter() });
				yield return addToSelect;
				var delfromSelect = new DevExpress.Xpf.Bars.BarButtonItem {
					Content = DataAccessUILocalizer.GetString(DataAccessUIStringId.QueryBuilder_RemoveFromSelect),
					Command = View.DeselectItemsCommand,
					CommandParameter = ids
				};
				BindingOperations.SetBinding(delfromSelect, BarButtonItem.IsVisibleProperty, new System.Windows.Data.Binding("Selected") { Source = column });
				yield return delfromSelect;
				// IsChecked is copied once from the primary column when the menu is built and is
				// not bound, unlike the visibility above.
				var sortAsc = new DevExpress.Xpf.Bars.BarCheckItem {
					Content = DataAccessUILocalizer.GetString(DataAccessUIStringId.QueryBuilder_SortAscending),
					Command = View.ChangeSortedAscCommand,
					CommandParameter = ids,
					IsChecked = column.SortedAsc,
					Glyph = DXImageHelper.GetImageSource("SortAsc")
				};
				yield return sortAsc;
				var sortDesc = new DevExpress.Xpf.Bars.BarCheckItem {
					Content = DataAccessUILocalizer.GetString(DataAccessUIStringId.QueryBuilder_SortDescending),
					Command = View.ChangeSortedDescCommand,
					CommandParameter = ids,
					IsChecked = column.SortedDesc,
					Glyph = DXImageHelper.GetImageSource("SortDesc"),
				};
				yield return sortDesc;
				var groupedBy = new DevExpress.Xpf.Bars.BarCheckItem {
					Content = DataAccessUILocalizer.GetString(DataAccessUIStringId.QueryBuilderColumns_GroupBy),
					Command = View.ChangeGroupedByCommand,
					CommandParameter = ids,
					IsChecked = column.GroupedBy,
					Glyph = new DXImageExtension { Image = (DXImageInfo)new DXImageConverter().ConvertFromInvariantString("Group_16x16.png") }.ProvideValue(null) as ImageSource
				};
				yield return groupedBy;
			} else if(PrimarySelection is QueryBuilderDiagramConnector) {
				// A connector's DataContext is a Connection whose From and To are columns, and
				// each column's Parent holds the id of its table.
				var connection = (DevExpress.Xpf.Diagram.Connection)((FrameworkElement)PrimarySelection).DataContext;
				var parentColumn = (DevExpress.Xpf.DataAccess.QueryBuilder.QueryBuilderColumn)connection.From;
				var nestedColumn = (DevExpress.Xpf.DataAccess.QueryBuilder.QueryBuilderColumn)connection.To;
				// Single throws unless exactly one Selection entry has that id. The names are
				// copied into locals so that the commands act on the values read when the menu was
				// built.
				string parentTableName = View.QueryBuilderViewModel.Selection.Single(x => x.Id == parentColumn.Parent).Name;
				string parentColumnName = parentColumn.Name;
				string nestedTableName = View.QueryBuilderViewModel.Selection.Single(x => x.Id == nestedColumn.Parent).Name;
				string nestedColumnName = nestedColumn.Name;
				var editRelation = new DevExpress.Xpf.Bars.BarCheckItem {
					Content = DataAccessUILocalizer.GetString(DataAccessUIStringId.QueryBuilder_EditRelation),
					Command = DelegateCommandFactory.Create(() => View.EditRelation(parentTableName, parentColumnName, nestedTableName, nestedColumnName))
				};
				yield return editRelation;
				var deleteRelation = new DevExpress.Xpf.Bars.BarCheckItem {
					Content = DataAccessUILocalizer.GetString(DataAccessUIStringId.QueryBuilder_DeleteRelation),
					Command = DelegateCommandFactory.Create(() => View.RemoveRelation(parentTableName, parentColumnName, nestedTableName, nestedColumnName))
				};
				yield return deleteRelation;
			}
		}
		protected override DiagramController CreateController() {
			return new QueryBuilderDiagramController(this);
		}
		protected override void OnCustomItemDrag(DiagramCustomItemDragEventArgs e) {
			base.OnCustomItemDrag(e);
			// Only column items get custom dragging, and other items fall back to the base
			// behaviour.
			QueryBuilderColumnDiagramItem[] items = e.Items.OfType<QueryBuilderColumnDiagramItem>().ToArray();
			if(!items.Any())
				return;
			// A null CanMove counts as movable, and only an explicit false on any owning table
			// blocks the drag.
			if(items.All(x => x.TableItem.CanMove != false)) {
				e.Result = DragDrop.DoDragDrop(this, items.ToArray(), DragDropEffects.Move | DragDropEffects.Link);
			}
			// Marked handled even when the drag is blocked, so a column drag is never passed on
			// unhandled.
			e.Handled = true;
		}
		protected override void OnCustomItemGiveFeedback(DiagramCustomItemGiveFeedbackEventArgs e) {
			base.OnCustomItemGiveFeedback(e);
			// A lone table container that no target accepts shows the remove cursor. Any other
			// feedback clears the override, so the cursor cannot stay stuck.
			if(e.Effects == DragDropEffects.None && e.Items.Count == 1 && e.Items.Single() is QueryBuilderTableDiagramContainer) {
				e.Cursor = DragDropCursor.Remove;
				Mouse.OverrideCursor = DiagramCursors.DragRemove;
			}
			else Mouse.OverrideCursor = null;
		}
		protected override void OnCustomItemDragResult(DiagramCustomItemDragResultEventArgs e) {
			base.OnCustomItemDragResult(e);
			// Cancelled drags are ignored. A completed drag of one table with effect None deletes
			// the table after the cursor override is reset.
			if(!e.Canceled && e.Result == DragDropEffects.None && e.Items.Count == 1 && e.Items.Single() is QueryBuilderTableDiagramContainer) {
				Mouse.OverrideCursor = null;
				var tableItem = (QueryBuilderTableDiagramContainer)e.Items.Single();
				View.Do(x => x.RemoveTableCommand.Execute(tableItem.Table.Name));
			}
		}
		protected override void OnPreviewDrop(DragEventArgs e) {
			base.OnPreviewDrop(e);
			// GetData returns null when the drop carries no TableDataItem, and then the drop
			// proceeds as usual.
			var availableItemData = (TableDataItem)e.Data.GetData(typeof(TableDataItem));
			if(availableItemData != null) {
				e.Handled = true;
				View.Do(x => x.AddSelectedItemCommand.Execute(availableItemData.OriginalValue.Name));
			}
		}
		void OnSelectionChanged(object sender, DiagramSelectionChangedEventArgs e) {
			// Unsubscribes while it edits the selection, so that UnselectItem does not re-enter
			// this handler. It resubscribes at the end.
			SelectionChanged -= OnSelectionChanged;
			bool isColumnItemSelected = false;
			Collection<DiagramItem> selectedItems = new Collection<DiagramItem>();
			foreach(var item in SelectedItems) {
				if(!(item is QueryBuilderColumnDiagramItem))
					selectedItems.Add(item);
				else isColumnItemSelected = true;
			}
			// Example: table plus column leaves only the column; table plus connector unselects
			// both; one table alone stays selected.
			if(isColumnItemSelected || selectedItems.Count > 1) {
				foreach(var item in selectedItems) {
					UnselectItem(item);
				}
			}
			SelectionChanged += OnSelectionChanged;
		}
		void DeleteItem() {
			if(View == null)
				return;
			// Single relies on CanDeleteItem having allowed exactly one selected item. A selection
			// that is neither a table nor a connector falls through and does nothing.
			var selectedItem = SelectedItems.Single();
			if(selectedItem is QueryBuilderTableDiagramContainer) {
				var item = (DevExpress.Xpf.DataAccess.QueryBuilder.QueryBuilderTable)((FrameworkElement)selectedItem).DataContext;
				View.RemoveTableCommand.Execute(item.Name);
			} else
				(selectedItem as QueryBuilderDiagramConnector).Do(connector => {
					var list = View.QueryBuilderViewModel.Selection;
					// Resolves both column nodes and their parent tables by id, because
					// RemoveRelation needs table and column names.
					var parentColumnData = list.FindNode(connector.DataItem.From);
					var parentTable = list.FindNode(parentColumnData.Parent);
					var nestedColumnData = list.FindNode(connector.DataItem.To);
					var nestedTable = list.FindNode(nestedColumnData.Parent);
					View.RemoveRelation(parentTable.Name, parentColumnData.Name, nestedTable.Name, nestedColumnData.Name);
				});
		}
		/// <summary>
		/// Deletion is enabled only when a View is set and exactly one table container or connector
		/// is selected.
		/// </summary>
		bool CanDeleteItem() {
			if(View == null)
				return false;
			if(SelectedItems.Count != 1)
				return false;
			var selectedItem = SelectedItems.Single();
			return selectedItem is QueryBuilderTableDiagramContainer || selectedItem is QueryBuilderDiagramConnector;
		}
	}
	public class QueryBuilderDiagramViewDataTemplateSelector : DataTemplateSelector {
		public DataTemplate TableTemplate { get; set; }
		public DataTemplate ColumnTemplate { get; set; }
		public override DataTemplate SelectTemplate(object item, DependencyObject container) {
			// Tables get TableTemplate, and anything else, null included, gets ColumnTemplate.
			if(item is DevExpress.Xpf.DataAccess.QueryBuilder.QueryBuilderTable)
				return TableTemplate;
			return ColumnTemplate;
		}
	}
}
