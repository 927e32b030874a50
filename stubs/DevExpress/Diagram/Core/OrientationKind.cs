// Stand-in for the DevExpress enum DevExpress.Diagram.Core.OrientationKind.
namespace DevExpress.Diagram.Core {
	public enum OrientationKind {
		Horizontal,
		Vertical
	}
}
