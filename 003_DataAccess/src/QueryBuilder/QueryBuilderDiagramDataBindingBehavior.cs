/*
 * Binds a diagram to query builder tables and keeps each table's stored position and size instead
 * of running automatic layout. After each item generation, zoom is reset to 1, and the view
 * scrolls to the top-left corner only the first time. When layout is requested, each container
 * whose DataContext is a QueryBuilderTable is moved and sized from that table's selection data.
 */
using System.Collections.Generic;
using System.Windows;
using DevExpress.Data.Filtering;
using DevExpress.Diagram.Core;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.DataAccess.Native.Editors;
using DevExpress.Xpf.Diagram;

namespace DevExpress.Xpf.DataAccess.QueryBuilder {
	public class QueryBuilderDiagramDataBindingBehavior : DiagramDataBindingBehavior {
		bool scrolledOnFirstTime;

		protected override void OnAttached() {
			base.OnAttached();
			// The handler is removed in OnDetaching, so a detached behavior stops handling layout
			// events.
			CustomLayoutItems += OnCustomLayoutItems;
		}
		protected override void OnItemsGenerated(DiagramItemsGeneratedEventArgs e) {
			base.OnItemsGenerated(e);
			AssociatedObject.ZoomFactor = 1;
			if(!scrolledOnFirstTime) {
				AssociatedObject.ScrollToPoint(new Point(0, 0), HorizontalAlignment.Left, VerticalAlignment.Top);
				scrolledOnFirstTime = true;
			}
		}
		protected override void OnDetaching() {
			base.OnDetaching();
			CustomLayoutItems -= OnCustomLayoutItems;
		}
		void OnCustomLayoutItems(object sender, DiagramCustomLayoutItemsEventArgs e) {
			foreach(DiagramItem diagramItem in e.Items) {
				// Items without a QueryBuilderTable as their context are skipped and keep their
				// position.
				var dataContext = ((FrameworkElement)diagramItem).DataContext as QueryBuilderTable;
				if(dataContext != null) {
					QueryBuilderTableDiagramContainer container = (QueryBuilderTableDiagramContainer)diagramItem;
					DevExpress.Utils.PointFloat pos = dataContext.TableItemData.Position;
					container.Position = new Point(pos.X, pos.Y);

					var size = dataContext.TableItemData.Size;
					container.Width = size.Width;
					container.Height = size.Height;
					container.AllowChangePositionInSelectionItemData();
				}
			}
		}
		protected override System.Action<IDiagramControl, System.Collections.Generic.IEnumerable<IDiagramItem>> GetApplyLayoutMethod() {
			// A no-op layout leaves generated items at the coordinates set in OnCustomLayoutItems.
			return (diagram, items) => { };
		}
	}
}
