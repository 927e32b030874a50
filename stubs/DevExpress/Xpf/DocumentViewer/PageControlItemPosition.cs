// Stand-in for the DevExpress enum DevExpress.Xpf.DocumentViewer.PageControlItemPosition.
namespace DevExpress.Xpf.DocumentViewer {
	public enum PageControlItemPosition {
		Left,
		Center,
		Right
	}
}
