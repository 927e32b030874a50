// Stand-in for the DevExpress enum DevExpress.Diagram.Core.ConnectorPointType.
namespace DevExpress.Diagram.Core {
	public enum ConnectorPointType {
		Begin,
		End
	}
}
