// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.ThicknessExtensions.
using System.Windows;

namespace DevExpress.Diagram.Core.Native {
	public static class ThicknessExtensions {
		public static Thickness ToPlatformThickness(this ThicknessInfo thickness) {
			return new Thickness(thickness.Left, thickness.Top, thickness.Right, thickness.Bottom);
		}
		public static ThicknessInfo ToCoreThickness(this Thickness thickness) {
			return new ThicknessInfo(thickness.Left, thickness.Top, thickness.Right, thickness.Bottom);
		}
		public static Thickness Add(this Thickness a, Thickness b) {
			return new Thickness(a.Left + b.Left, a.Top + b.Top, a.Right + b.Right, a.Bottom + b.Bottom);
		}
	}
}
