// Stand-in for the DevExpress interface DevExpress.Diagram.Core.IDiagramConnector.
namespace DevExpress.Diagram.Core {
	public interface IDiagramConnector : IDiagramItem {
	}
}
