// Stand-in for the DevExpress enum DevExpress.Diagram.Core.Corner.
namespace DevExpress.Diagram.Core {
	public enum Corner {
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight
	}
}
