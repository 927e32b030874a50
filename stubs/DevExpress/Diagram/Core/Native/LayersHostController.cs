// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.LayersHostController.
using System.Windows;
using System.Windows.Media;

namespace DevExpress.Diagram.Core.Native {
	public class LayersHostController {
		public Point DiagramAreaOffset { get; set; }
		public static Matrix CreateLogicToDisplayTransform(Point offset, double zoomFactor) {
			var matrix = Matrix.Identity;
			matrix.Scale(zoomFactor, zoomFactor);
			matrix.Translate(-offset.X, -offset.Y);
			return matrix;
		}
	}
}
