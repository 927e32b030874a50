// Stand-in for the DevExpress enum DevExpress.Diagram.Core.Direction.
namespace DevExpress.Diagram.Core {
	public enum Direction {
		Up,
		Down,
		Left,
		Right,
		TopToBottom
	}
}
