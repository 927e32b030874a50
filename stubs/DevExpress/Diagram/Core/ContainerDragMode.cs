// Stand-in for the DevExpress enum DevExpress.Diagram.Core.ContainerDragMode.
namespace DevExpress.Diagram.Core {
	public enum ContainerDragMode {
		ByAnyPoint,
		ByHeader
	}
}
