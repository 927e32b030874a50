// Stand-in for the DevExpress interface DevExpress.Diagram.Core.IDiagramRoot.
namespace DevExpress.Diagram.Core {
	public interface IDiagramRoot : IDiagramContainerBase {
		IDiagramControl Diagram { get; }
	}
}
