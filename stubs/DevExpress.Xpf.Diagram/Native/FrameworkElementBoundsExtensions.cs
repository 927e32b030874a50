// Stand-in for the DevExpress class DevExpress.Xpf.Diagram.Native.FrameworkElementBoundsExtensions.
using System.Windows;
using System.Windows.Controls;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Xpf.Diagram.Themes;

namespace DevExpress.Xpf.Diagram.Native {
	public static class FrameworkElementBoundsExtensions {
		public static void SetBounds(this FrameworkElement element, Rect bounds) {
			Canvas.SetLeft(element, bounds.Left);
			Canvas.SetTop(element, bounds.Top);
			element.Width = bounds.Width;
			element.Height = bounds.Height;
		}
	}
}
