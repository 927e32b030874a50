// Stand-in for the DevExpress class DevExpress.Xpf.Diagram.Native.DiagramThemeHelper.
using System.Linq;
using System.Windows;
using System.Windows.Media;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;

namespace DevExpress.Xpf.Diagram.Native {
	public static class DiagramThemeHelper {
		public static Pen GetPen(Pen pen, Brush stroke, double thickness, DoubleCollection dashArray, PenLineCap lineCap) {
			if(pen != null && pen.Brush == stroke && pen.Thickness == thickness && pen.DashStyle.Dashes == dashArray && pen.DashCap == lineCap)
				return pen;
			return new Pen(stroke, thickness) { DashStyle = new DashStyle(dashArray ?? new DoubleCollection(), 0), DashCap = lineCap };
		}
		public static object GetColorEditPalette(DiagramColorPalette palette) {
			return palette == null ? null : palette.Colors.Values.Select(x => Color.FromArgb(x.A, x.R, x.G, x.B)).ToArray();
		}
	}
}
