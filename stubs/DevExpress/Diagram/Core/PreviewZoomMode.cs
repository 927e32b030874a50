// Stand-in for the DevExpress enum DevExpress.Diagram.Core.PreviewZoomMode.
namespace DevExpress.Diagram.Core {
	public enum PreviewZoomMode {
		Zoom,
		SinglePage,
		TwoPages,
		BestFit
	}
}
