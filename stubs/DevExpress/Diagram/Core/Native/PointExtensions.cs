// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.PointExtensions.
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DevExpress.Diagram.Core.Native {
	public static class PointExtensions {
		public static Point OffsetX(this Point point, double offset) {
			return new Point(point.X + offset, point.Y);
		}
		public static IEnumerable<T> SetElementAt<T>(this IEnumerable<T> source, int index, T value) {
			return source.Select((x, i) => i == index ? value : x).ToArray();
		}
	}
}
