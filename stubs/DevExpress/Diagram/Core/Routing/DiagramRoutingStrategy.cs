// Stand-in for the DevExpress class DevExpress.Diagram.Core.Routing.DiagramRoutingStrategy.
using System.Collections.Generic;
using System.Windows;

namespace DevExpress.Diagram.Core.Routing {
	public abstract class DiagramRoutingStrategy {
		protected abstract IEnumerable<Point> GetRoutePoints(IDiagramControl diagram, IEnumerable<IDiagramItem> items, DevExpress.Diagram.Core.Native.ConnectorProxy proxy);
		public IEnumerable<Point> GetRoute(IDiagramControl diagram, IEnumerable<IDiagramItem> items, DevExpress.Diagram.Core.Native.ConnectorProxy proxy) {
			return GetRoutePoints(diagram, items, proxy);
		}
	}
}
