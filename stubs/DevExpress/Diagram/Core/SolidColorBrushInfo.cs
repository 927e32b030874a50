// Stand-in for the DevExpress class DevExpress.Diagram.Core.SolidColorBrushInfo.
using System.Windows.Media;

namespace DevExpress.Diagram.Core {
	public class SolidColorBrushInfo {
		public SolidColorBrushInfo(System.Drawing.Color color) {
			Color = color;
		}
		public System.Drawing.Color Color { get; private set; }
	}
}
