// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.DiagramLayoutExtensions.
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;

namespace DevExpress.Diagram.Core.Native {
	public static class DiagramLayoutExtensions {
		public static void ApplyTreeLayoutCore(this IDiagramControl diagram, DevExpress.Diagram.Core.Layout.TreeLayoutSettings settings, DevExpress.Diagram.Core.Layout.SplitToConnectedComponentsMode mode, ThicknessInfo margin, IEnumerable<IDiagramItem> items) {
			// Only stores the settings and ignores mode, margin and items, while DevExpress
			// arranges the given items as a tree.
			diagram.LayoutSettings = settings;
		}
	}
}
