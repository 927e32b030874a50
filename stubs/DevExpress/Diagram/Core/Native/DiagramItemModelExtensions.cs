// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.DiagramItemModelExtensions.
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Diagram.Core.Native {
	public static class DiagramItemModelExtensions {
		public static IDiagramControl GetRootDiagram(this IDiagramItem item) {
			var root = item.GetParentsIncludingSelf().OfType<IDiagramRoot>().FirstOrDefault();
			return root == null ? null : root.Diagram;
		}
		public static IEnumerable<IDiagramItem> GetChildren(this IDiagramItem item) {
			var container = item as IDiagramContainerBase;
			return container == null ? Enumerable.Empty<IDiagramItem>() : container.Children;
		}
		public static int GetIndexInOwnerCollection(this IDiagramItem item) {
			return item.ParentItem == null ? -1 : item.ParentItem.GetChildren().ToList().IndexOf(item);
		}
	}
}
