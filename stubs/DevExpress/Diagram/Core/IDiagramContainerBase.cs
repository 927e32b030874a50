// Stand-in for the DevExpress interface DevExpress.Diagram.Core.IDiagramContainerBase.
namespace DevExpress.Diagram.Core {
	public interface IDiagramContainerBase : IDiagramItem {
		ContainerLayout Layout { get; set; }
	}
}
