// Stand-in for the DevExpress enum DevExpress.Diagram.Core.Layout.ExpandSubordinatesButtonMode.
namespace DevExpress.Diagram.Core.Layout {
	public enum ExpandSubordinatesButtonMode {
		None,
		ExpandAndCollapse
	}
}
