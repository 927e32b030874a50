// Stand-in for the DevExpress class DevExpress.Diagram.Core.DiagramContentItemController.
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DevExpress.Diagram.Core {
	public class DiagramContentItemController : DevExpress.Diagram.Core.Native.DiagramItemController {
		public DiagramContentItemController(IDiagramItem item) : base(item) {
		}
		protected virtual IEnumerable<Point> GetConnectionPointsCore() {
			return Enumerable.Empty<Point>();
		}
	}
}
