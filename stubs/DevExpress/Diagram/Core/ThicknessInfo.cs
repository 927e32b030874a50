// Stand-in for the DevExpress struct DevExpress.Diagram.Core.ThicknessInfo.
namespace DevExpress.Diagram.Core {
	public struct ThicknessInfo {
		public ThicknessInfo(double uniformLength) : this(uniformLength, uniformLength, uniformLength, uniformLength) {
		}
		public ThicknessInfo(double left, double top, double right, double bottom) {
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}
		public double Left { get; }
		public double Top { get; }
		public double Right { get; }
		public double Bottom { get; }
	}
}
