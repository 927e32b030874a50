// Stand-in for the DevExpress enum DevExpress.Diagram.Core.DiagramThemeColorId.
namespace DevExpress.Diagram.Core {
	public enum DiagramThemeColorId {
		Black1 = 44
	}
}
