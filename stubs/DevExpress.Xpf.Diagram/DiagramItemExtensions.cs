// Stand-in for the DevExpress class DevExpress.Xpf.Diagram.DiagramItemExtensions.
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Diagram.Native;

namespace DevExpress.Xpf.Diagram {
	public static class DiagramItemExtensions {
		public static DiagramConnector ToPlatformConnector(this IDiagramConnector connector) {
			return (DiagramConnector)connector;
		}
		public static IDiagramItem ToCoreItem(this DiagramItem item) {
			return item;
		}
		public static DiagramItemController Controller(this DiagramItem item) {
			return item.ControllerCore;
		}
		public static DiagramImageController Controller(this DiagramImage item) {
			return (DiagramImageController)item.ControllerCore;
		}
		public static DiagramRootController Controller(this DiagramRoot item) {
			return (DiagramRootController)item.ControllerCore;
		}
	}
}
