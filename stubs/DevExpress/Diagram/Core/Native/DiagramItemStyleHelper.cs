// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.DiagramItemStyleHelper.
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;

namespace DevExpress.Diagram.Core.Native {
	public static class DiagramItemStyleHelper {
		public static System.Drawing.Color? GetColorByEditUnit(DiagramItemEditUnit editUnit, string propertyName, DiagramColorPalette palette) {
			if(editUnit == null)
				return null;
			if(editUnit.Value is System.Drawing.Color)
				return (System.Drawing.Color)editUnit.Value;
			System.Drawing.Color color;
			if(editUnit.Value is DiagramThemeColorId && palette != null && palette.Colors.TryGetValue((DiagramThemeColorId)editUnit.Value, out color))
				return color;
			return null;
		}
		public static System.Drawing.Color? GetDefaultColorFromBrush(IDiagramControl diagram, string propertyName) {
			return null;
		}
		public static PropertyDescriptor GetColorIdPropertyDescriptor(string propertyName) {
			return TypeDescriptor.GetProperties(typeof(DiagramItemStyle))[propertyName + "Id"];
		}
		public static PropertyDescriptor GetColorPropertyDescriptor(string propertyName) {
			return TypeDescriptor.GetProperties(typeof(DiagramItemStyle))[propertyName];
		}
		public static DiagramThemeColorId? GetColorIdByColor(DiagramColorPalette palette, System.Drawing.Color color) {
			var pair = palette.Colors.FirstOrDefault(x => x.Value.ToArgb() == color.ToArgb());
			return pair.Value.ToArgb() == color.ToArgb() ? pair.Key : (DiagramThemeColorId?)null;
		}
	}

	public class DiagramItemStyle {
		public System.Drawing.Color Background { get; set; }
		public DiagramThemeColorId BackgroundId { get; set; }
		public System.Drawing.Color Foreground { get; set; }
		public DiagramThemeColorId ForegroundId { get; set; }
		public System.Drawing.Color Stroke { get; set; }
		public DiagramThemeColorId StrokeId { get; set; }
	}
}
