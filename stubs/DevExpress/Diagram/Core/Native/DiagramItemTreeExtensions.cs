// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.DiagramItemTreeExtensions.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace DevExpress.Diagram.Core.Native {
	public static class DiagramItemTreeExtensions {
		public static Point GetRelativePosition(this IDiagramItem item, Point diagramPoint) {
			var element = item as UIElement;
			return element == null ? diagramPoint : element.RenderTransform.Inverse?.Transform(diagramPoint) ?? diagramPoint;
		}
		public static IEnumerable<IDiagramItem> GetParents(this IDiagramItem item) {
			var element = item as FrameworkElement;
			for(var parent = element?.Parent as FrameworkElement; parent != null; parent = parent.Parent as FrameworkElement)
				if(parent is IDiagramItem)
					yield return (IDiagramItem)parent;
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
