// Stand-in for the DevExpress class DevExpress.Xpf.DocumentViewer.PageControl.
using System.Windows.Controls;

namespace DevExpress.Xpf.DocumentViewer {
	public class PageControl : ItemsControl {
	}
}
