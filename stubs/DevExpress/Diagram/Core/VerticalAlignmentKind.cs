// Stand-in for the DevExpress enum DevExpress.Diagram.Core.VerticalAlignmentKind.
namespace DevExpress.Diagram.Core {
	public enum VerticalAlignmentKind {
		Top,
		Center,
		Bottom
	}
}
