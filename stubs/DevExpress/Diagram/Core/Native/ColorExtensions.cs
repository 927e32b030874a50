// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.ColorExtensions.
using System.Windows.Media;

namespace DevExpress.Diagram.Core.Native {
	public static class ColorExtensions {
		public static Color? ToPlatformColor(this System.Drawing.Color? color) {
			return color.HasValue ? Color.FromArgb(color.Value.A, color.Value.R, color.Value.G, color.Value.B) : (Color?)null;
		}
	}
}
