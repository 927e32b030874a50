// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.DiagramController.
using System;
using System.Linq;
using System.Windows;

namespace DevExpress.Diagram.Core.Native {
	public class DiagramController {
		public DiagramController(IDiagramControl diagram) {
			Diagram = diagram;
		}
		public IDiagramControl Diagram { get; private set; }
		public Rect ActualPageBounds { get; set; }
		public bool CanPrint { get { return true; } }
		public double ModifyZoomFactor(int delta) {
			var zoom = ZoomFactor;
			return Math.Max(0.01, zoom * (delta > 0 ? 1.1 : 1 / 1.1));
		}
		public double ZoomFactor { get; set; } = 1d;
	}
}
