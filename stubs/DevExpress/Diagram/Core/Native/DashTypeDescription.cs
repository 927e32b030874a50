// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.DashTypeDescription.
using System.Collections.Generic;

namespace DevExpress.Diagram.Core.Native {
	public class DashTypeDescription {
		public DashTypeDescription(string name, DiagramDoubleCollection dashArray) {
			Name = name;
			DashArray = dashArray;
		}
		public string Name { get; private set; }
		public DiagramDoubleCollection DashArray { get; private set; }
		public override string ToString() {
			return Name;
		}
	}

	public static class DashTypeDescriptions {
		public static readonly IEnumerable<DashTypeDescription> DashTypes = new[] {
			new DashTypeDescription("Solid", new DiagramDoubleCollection()),
			new DashTypeDescription("Dash", new DiagramDoubleCollection(new[] { 4.0, 2.0 })),
			new DashTypeDescription("Dot", new DiagramDoubleCollection(new[] { 1.0, 2.0 })),
			new DashTypeDescription("DashDot", new DiagramDoubleCollection(new[] { 4.0, 2.0, 1.0, 2.0 }))
		};
	}
}
