// Stand-in for the DevExpress interface DevExpress.Diagram.Core.IDiagramContainer.
namespace DevExpress.Diagram.Core {
	public interface IDiagramContainer : IDiagramContainerBase {
		bool ShowHeader { get; }
		object Shape { get; }
		ThicknessInfo Padding { get; }
		ThicknessInfo HeaderPadding { get; }
	}
}
