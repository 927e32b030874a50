// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.ColorExtensions.
using System.Windows.Media;

namespace DevExpress.Diagram.Core.Native {
	public static class ColorExtensions {
		public static System.Drawing.Color ToCoreColor(this Color color) {
			return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
		}
		public static Color? ToPlatformColor(this System.Drawing.Color? color) {
			return color.HasValue ? Color.FromArgb(color.Value.A, color.Value.R, color.Value.G, color.Value.B) : (Color?)null;
		}
	}
}
