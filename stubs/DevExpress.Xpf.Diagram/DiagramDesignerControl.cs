// Stand-in for the DevExpress class DevExpress.Xpf.Diagram.DiagramDesignerControl.
using System.Printing;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Xpf.Utils.Themes;

namespace DevExpress.Xpf.Diagram {
	public class DiagramDesignerControl : DiagramControl {
		public DiagramDesignerControl() {
			PropertiesPane = new DevExpress.Xpf.Docking.LayoutPanel();
			Ribbon = new DiagramRibbonControl();
		}
		public DevExpress.Xpf.Docking.LayoutPanel PropertiesPane { get; set; }
		public DiagramRibbonControl Ribbon { get; set; }
		public DevExpress.Xpf.Docking.LayoutPanel GetPropertiesPane() {
			return PropertiesPane;
		}
		public DiagramRibbonControl GetRibbon() {
			return Ribbon;
		}
	}
}
