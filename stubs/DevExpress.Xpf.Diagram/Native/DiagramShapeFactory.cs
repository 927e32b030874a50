// Stand-in for the DevExpress class DevExpress.Xpf.Diagram.Native.DiagramShapeFactory.
using System.Windows.Media;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;

namespace DevExpress.Xpf.Diagram.Native {
	public static class DiagramShapeFactory {
		public static void Draw(ShapeGeometry shape, DrawingContext drawingContext, Brush background, Pen pen, double selectionStrokeWidth) {
			var geometry = shape.Geometry as Geometry;
			if(geometry != null)
				drawingContext.DrawGeometry(background, pen, geometry);
		}
	}
}
