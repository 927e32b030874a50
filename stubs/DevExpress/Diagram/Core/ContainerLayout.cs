// Stand-in for the DevExpress enum DevExpress.Diagram.Core.ContainerLayout.
namespace DevExpress.Diagram.Core {
	public enum ContainerLayout {
		None
	}
}
