// Stand-in for the DevExpress class DevExpress.Diagram.Core.DiagramController.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DevExpress.Diagram.Core {
	public class DiagramController {
		readonly Dictionary<ConnectorType, DevExpress.Diagram.Core.Routing.DiagramRoutingStrategy> routingStrategies = new Dictionary<ConnectorType, DevExpress.Diagram.Core.Routing.DiagramRoutingStrategy>();
		public DiagramController(IDiagramControl diagram) {
			Diagram = diagram;
		}
		public IDiagramControl Diagram { get; private set; }
		public IEnumerable<IDiagramItem> SelectedItems { get { return Diagram.SelectedItems; } }
		public DevExpress.Diagram.Core.Native.LayersHostController LayersHost { get; } = new DevExpress.Diagram.Core.Native.LayersHostController();
		public void RegisterRoutingStrategy(ConnectorType connectorType, DevExpress.Diagram.Core.Routing.DiagramRoutingStrategy strategy) {
			routingStrategies[connectorType] = strategy;
		}
		public DevExpress.Diagram.Core.Routing.DiagramRoutingStrategy GetRoutingStrategy(ConnectorType connectorType) {
			DevExpress.Diagram.Core.Routing.DiagramRoutingStrategy result;
			return routingStrategies.TryGetValue(connectorType, out result) ? result : null;
		}
		internal virtual IEnumerable<ResizeMode> GetSelectionResizeModes() {
			return new[] { ResizeMode.None, ResizeMode.Both };
		}
		public Rect ActualPageBounds { get { return new Rect(Diagram.PageSize); } }
		public bool CanPrint { get { return true; } }
		public double ModifyZoomFactor(int delta) {
			return Math.Max(0.01, Diagram.ZoomFactor * (delta > 0 ? 1.1 : 1 / 1.1));
		}
	}
}
