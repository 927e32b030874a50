// Stand-in for the DevExpress class DevExpress.Xpf.DocumentViewer.BehaviorProvider.
using System.Collections.Generic;

namespace DevExpress.Xpf.DocumentViewer {
	public class BehaviorProvider {
		protected virtual List<double> DefaultZoomLevels { get { return new List<double> { 0.5, 1, 2 }; } }
	}
}
