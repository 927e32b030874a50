// Stand-in for the DevExpress interface DevExpress.Diagram.Core.IDiagramControl.
using System.Windows;

namespace DevExpress.Diagram.Core {
	public interface IDiagramControl {
		Size PageSize { get; }
		object LayoutSettings { get; set; }
	}
}
