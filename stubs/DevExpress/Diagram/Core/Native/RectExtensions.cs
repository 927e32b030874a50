// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.RectExtensions.
using System.Windows;

namespace DevExpress.Diagram.Core.Native {
	public static class RectExtensions {
		public static Rect InflateRect(this Rect rect, ThicknessInfo thickness) {
			return MathHelper.InflateRect(rect, thickness);
		}
		public static Rect OffsetRect(this Rect rect, Point offset) {
			return new Rect(rect.X + offset.X, rect.Y + offset.Y, rect.Width, rect.Height);
		}
		public static Rect SetLocation(this Rect rect, Point location) {
			return new Rect(location, rect.Size);
		}
		public static Point OffsetPoint(this Point point, Point offset) {
			return new Point(point.X + offset.X, point.Y + offset.Y);
		}
		public static Point GetOffset(this ThicknessInfo thickness, Corner corner) {
			switch(corner) {
				case Corner.TopLeft:
					return new Point(-thickness.Left, -thickness.Top);
				case Corner.TopRight:
					return new Point(thickness.Right, -thickness.Top);
				case Corner.BottomLeft:
					return new Point(-thickness.Left, thickness.Bottom);
				default:
					return new Point(thickness.Right, thickness.Bottom);
			}
		}
	}
}
