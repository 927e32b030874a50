// Stand-in for the DevExpress interface DevExpress.Diagram.Core.IDiagramConnector.
using System.Windows;

namespace DevExpress.Diagram.Core {
	public interface IDiagramConnector : IDiagramItem {
		IDiagramItem BeginItem { get; }
		IDiagramItem EndItem { get; }
		Point BeginPoint { get; }
		Point EndPoint { get; }
		DiagramPointCollection Points { get; }
		void UpdateRoute();
	}
}
