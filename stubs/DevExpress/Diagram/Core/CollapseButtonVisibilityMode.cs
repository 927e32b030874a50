// Stand-in for the DevExpress enum DevExpress.Diagram.Core.CollapseButtonVisibilityMode.
namespace DevExpress.Diagram.Core {
	public enum CollapseButtonVisibilityMode {
		Never,
		Always,
		AutoHide
	}
}
