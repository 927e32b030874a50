// Stand-in for the DevExpress class DevExpress.Xpf.DocumentViewer.DocumentViewerItemsControl.
using System.Windows.Controls;

namespace DevExpress.Xpf.DocumentViewer {
	public class DocumentViewerItemsControl : ItemsControl {
	}
}
