// Stand-in for the DevExpress struct DevExpress.Diagram.Core.PointD.
namespace DevExpress.Diagram.Core {
	public struct PointD {
		public PointD(double x, double y) {
			X = x;
			Y = y;
		}
		public double X { get; private set; }
		public double Y { get; private set; }
	}
}
