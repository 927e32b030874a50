// Stand-in for the DevExpress class DevExpress.Xpf.Diagram.DiagramRibbonControl.
using System.Printing;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Xpf.Utils.Themes;

namespace DevExpress.Xpf.Diagram {
	public class DiagramRibbonControl : DevExpress.Xpf.Ribbon.RibbonControl {
		public bool AllowCustomization { get; set; } = true;
	}
}
