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
			return Enumerable.Empty<IDiagramItem>();
		}
	}
}
