// Stand-in for the DevExpress enum DevExpress.Diagram.Core.TextAlignmentKind.
namespace DevExpress.Diagram.Core {
	public enum TextAlignmentKind {
		Left,
		Center,
		Right,
		Justify
	}
}
