// Stand-in for the DevExpress enum DevExpress.Diagram.Core.Layout.Direction.
namespace DevExpress.Diagram.Core.Layout {
	public enum Direction {
		Up,
		Down,
		Left,
		Right,
		TopToBottom
	}
}
