// Stand-in for the DevExpress enum DevExpress.Xpf.DocumentViewer.ZoomMode.
namespace DevExpress.Xpf.DocumentViewer {
	public enum ZoomMode {
		Custom,
		ActualSize,
		PageLevel,
		FitToWidth,
		FitToVisible
	}
}
