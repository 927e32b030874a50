// Stand-in for the DevExpress class DevExpress.Diagram.Core.SidesExtensions.
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Diagram.Core {
	public static class SidesExtensions {
		public static Sides Aggregate(this IEnumerable<Sides> sides) {
			return sides.Aggregate(Sides.None, (x, y) => x | y);
		}
	}
}
