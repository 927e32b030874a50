// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.MathHelper.
using System;
using System.Linq;
using System.Windows;

namespace DevExpress.Diagram.Core.Native {
	public static class MathHelper {
		public static bool IsNotaRect(Rect rect) {
			return rect.IsEmpty || double.IsNaN(rect.X) || double.IsNaN(rect.Y) || double.IsNaN(rect.Width) || double.IsNaN(rect.Height);
		}
		public static bool AreEqual(ThicknessInfo a, ThicknessInfo b, double epsilon) {
			return Math.Abs(a.Left - b.Left) < epsilon && Math.Abs(a.Top - b.Top) < epsilon && Math.Abs(a.Right - b.Right) < epsilon && Math.Abs(a.Bottom - b.Bottom) < epsilon;
		}
		public static Rect InflateRect(Rect rect, ThicknessInfo thickness) {
			return new Rect(rect.Left - thickness.Left, rect.Top - thickness.Top, Math.Max(0, rect.Width + thickness.Left + thickness.Right), Math.Max(0, rect.Height + thickness.Top + thickness.Bottom));
		}
		public static Rect InflateRect(Rect rect, double value) {
			return InflateRect(rect, new ThicknessInfo(value));
		}
		public static Point InvertPoint(Point point) {
			return new Point(-point.X, -point.Y);
		}
		public static Point ScalePoint(this Point point, double scale) {
			return new Point(point.X * scale, point.Y * scale);
		}
		public static Rect BoundedRect(Rect rect) {
			return rect;
		}
	}
}
