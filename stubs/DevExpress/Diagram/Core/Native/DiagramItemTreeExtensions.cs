// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.DiagramItemTreeExtensions.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace DevExpress.Diagram.Core.Native {
	public static class DiagramItemTreeExtensions {
		public static IEnumerable<IDiagramItem> GetParentsOnly(this IEnumerable<IDiagramItem> items) {
			var set = new HashSet<IDiagramItem>(items);
			return set.Where(x => !x.GetParents().Any(set.Contains)).ToArray();
		}
		public static IDiagramItem ParentItem(this IDiagramItem item) {
			return item.ParentItem;
		}
		public static Point DiagramPosition(this IDiagramItem item) {
			var position = item.Position;
			for(var parent = item.ParentItem; parent != null && !(parent is IDiagramRoot); parent = parent.ParentItem)
				position += (Vector)parent.Position;
			return position;
		}
		public static Rect Bounds(this IDiagramItem item) {
			var element = item as FrameworkElement;
			return new Rect(item.Position, element == null ? Size.Empty : element.RenderSize);
		}
		public static Point GetRelativePosition(this IDiagramItem item, Point diagramPoint) {
			var element = item as UIElement;
			return element == null ? diagramPoint : element.RenderTransform.Inverse?.Transform(diagramPoint) ?? diagramPoint;
		}
		public static IEnumerable<IDiagramItem> GetParents(this IDiagramItem item) {
			for(var parent = item.ParentItem; parent != null; parent = parent.ParentItem)
				yield return parent;
		}
		public static IEnumerable<IDiagramItem> GetParentsIncludingSelf(this IDiagramItem item) {
			return new[] { item }.Concat(item.GetParents());
		}
		public static bool ClipToBoundsInternal(this IDiagramItem item) {
			var element = item as UIElement;
			return element != null && element.ClipToBounds;
		}
		public static Rect RotatedDiagramBounds(this IDiagramItem item) {
			var element = item as FrameworkElement;
			return element == null ? Rect.Empty : new Rect(element.RenderSize);
		}
	}
}
