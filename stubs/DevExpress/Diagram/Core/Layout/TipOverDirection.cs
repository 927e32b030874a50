// Stand-in for the DevExpress enum DevExpress.Diagram.Core.Layout.TipOverDirection.
namespace DevExpress.Diagram.Core.Layout {
	public enum TipOverDirection {
		LeftToRight,
		RightToLeft
	}
}
