// Stand-in for the DevExpress enum DevExpress.Diagram.Core.ImageFlipMode.
namespace DevExpress.Diagram.Core {
	public enum ImageFlipMode {
		None,
		Horizontal,
		Vertical
	}
}
