// Stand-in for the DevExpress enum DevExpress.Diagram.Core.DiagramDrawingContext.
namespace DevExpress.Diagram.Core {
	public enum DiagramDrawingContext {
		Normal,
		Print,
		ExportToImage
	}
}
