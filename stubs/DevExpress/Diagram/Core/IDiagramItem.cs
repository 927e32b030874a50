// Stand-in for the DevExpress interface DevExpress.Diagram.Core.IDiagramItem.
using System.Windows;

namespace DevExpress.Diagram.Core {
	public interface IDiagramItem {
		IDiagramItem ParentItem { get; set; }
		DevExpress.Diagram.Core.Native.DiagramItemController Controller { get; }
		Point Position { get; set; }
		bool IsTabStop { get; set; }
		object Tag { get; set; }
		object DataContext { get; set; }
		DiagramPointCollection ConnectionPoints { get; set; }
		DiagramPointCollection ActualConnectionPoints { get; set; }
	}
}
