// Stand-in for the DevExpress enum DevExpress.Diagram.Core.SerializationKind.
namespace DevExpress.Diagram.Core {
	public enum SerializationKind {
		Xml
	}
}
