// Stand-in for the DevExpress enum DevExpress.Diagram.Core.Native.PropertiesOperator.
namespace DevExpress.Diagram.Core.Native {
	public enum PropertiesOperator {
		And,
		Or
	}
}
