// Stand-in for the DevExpress class DevExpress.Diagram.Core.DiagramDoubleCollection.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DevExpress.Diagram.Core {
	public class DiagramDoubleCollection : List<double> {
		public DiagramDoubleCollection() {
		}
		public DiagramDoubleCollection(IEnumerable<double> values) : base(values) {
		}
		public static DiagramDoubleCollection Parse(string source) {
			return new DiagramDoubleCollection(source.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(x => double.Parse(x, CultureInfo.InvariantCulture)));
		}
	}
}
