// Stand-in for the DevExpress class DevExpress.Diagram.Core.DiagramPointCollection.
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DevExpress.Diagram.Core {
	public class DiagramPointCollection : List<Point> {
		public DiagramPointCollection() {
		}
		public DiagramPointCollection(IEnumerable<Point> points) : base(points) {
		}
		public static string Format(IEnumerable<Point> points) {
			return string.Join(" ", points.Select(x => x.ToString(System.Globalization.CultureInfo.InvariantCulture)));
		}
	}
}
