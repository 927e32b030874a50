// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.DiagramRootController.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DevExpress.Diagram.Core.Native {
	public class DiagramRootController : DiagramItemController {
		public DiagramRootController(IDiagramRoot root) : base(root) {
		}
		public IEnumerable<IInputElement> FindInputElements(Point displayPoint, Func<IDiagramItem, Point, bool> hitTest) {
			return GetItems(Rect.Empty).Where(x => hitTest(x, displayPoint)).OfType<IInputElement>();
		}
		public IEnumerable<IDiagramItem> GetItems(Rect bounds) {
			var items = GetAllItems((IDiagramRoot)Item);
			return bounds.IsEmpty ? items : items.Where(x => x.Bounds().IntersectsWith(bounds)).ToArray();
		}
		static IEnumerable<IDiagramItem> GetAllItems(IDiagramContainerBase container) {
			foreach(var child in container.Children) {
				yield return child;
				var childContainer = child as IDiagramContainerBase;
				if(childContainer != null)
					foreach(var item in GetAllItems(childContainer))
						yield return item;
			}
		}
	}
}
