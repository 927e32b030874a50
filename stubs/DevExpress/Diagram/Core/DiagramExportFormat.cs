// Stand-in for the DevExpress enum DevExpress.Diagram.Core.DiagramExportFormat.
namespace DevExpress.Diagram.Core {
	public enum DiagramExportFormat {
		BMP,
		GIF,
		JPEG,
		PNG
	}
}
