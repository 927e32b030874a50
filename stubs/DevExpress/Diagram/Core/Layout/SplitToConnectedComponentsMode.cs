// Stand-in for the DevExpress enum DevExpress.Diagram.Core.Layout.SplitToConnectedComponentsMode.
using System.Windows.Media.Imaging;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;

namespace DevExpress.Diagram.Core.Layout {
	public enum SplitToConnectedComponentsMode {
		Split,
		DoNotSplit
	}
}
