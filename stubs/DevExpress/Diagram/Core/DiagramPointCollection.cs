// Stand-in for the DevExpress class DevExpress.Diagram.Core.DiagramPointCollection.
using System.Collections.Generic;
using System.Windows;

namespace DevExpress.Diagram.Core {
	public class DiagramPointCollection : List<Point> {
	}
}
