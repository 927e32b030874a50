// Stand-in for the DevExpress class DevExpress.Diagram.Core.ShapeGeometry.
using System.Windows.Media;

namespace DevExpress.Diagram.Core {
	public class ShapeGeometry {
		public ShapeGeometry(object geometry) {
			Geometry = geometry;
		}
		public object Geometry { get; private set; }
	}
}
