// Stand-in for the DevExpress enum DevExpress.Diagram.Core.Layout.LayoutDirection.
using System.Windows.Media.Imaging;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;

namespace DevExpress.Diagram.Core.Layout {
	public enum LayoutDirection {
		TopToBottom,
		BottomToTop,
		LeftToRight,
		RightToLeft
	}

	public static class DirectionExtensions {
		public static LayoutDirection ToLayoutDirection(this DevExpress.Diagram.Core.Direction direction) {
			switch(direction) {
				case Direction.Up:
					return LayoutDirection.BottomToTop;
				case Direction.Left:
					return LayoutDirection.RightToLeft;
				case Direction.Right:
					return LayoutDirection.LeftToRight;
				default:
					return LayoutDirection.TopToBottom;
			}
		}
	}
}
