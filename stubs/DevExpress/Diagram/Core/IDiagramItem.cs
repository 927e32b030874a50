// Stand-in for the DevExpress interface DevExpress.Diagram.Core.IDiagramItem.
namespace DevExpress.Diagram.Core {
	public interface IDiagramItem {
		bool IsTabStop { get; set; }
		object Tag { get; set; }
		object DataContext { get; set; }
	}
}
