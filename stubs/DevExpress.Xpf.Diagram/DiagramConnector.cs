// Stand-in for the DevExpress class DevExpress.Xpf.Diagram.DiagramConnector.
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Diagram.Native;

namespace DevExpress.Xpf.Diagram {
	public class DiagramConnector : DiagramItem, IDiagramConnector {
	}
}
