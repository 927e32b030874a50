// Stand-in for the DevExpress class DevExpress.Xpf.Diagram.Native.NonLogicalCanvas.
using System.Windows.Controls;

namespace DevExpress.Xpf.Diagram.Native {
	public class NonLogicalCanvas : Canvas {
		public NonLogicalCanvas(DiagramControl diagram) {
			Diagram = diagram;
		}
		public DiagramControl Diagram { get; private set; }
	}
}
