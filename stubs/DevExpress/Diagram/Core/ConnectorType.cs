// Stand-in for the DevExpress enum DevExpress.Diagram.Core.ConnectorType.
namespace DevExpress.Diagram.Core {
	public enum ConnectorType {
		Curved,
		RightAngle,
		Straight
	}
}
