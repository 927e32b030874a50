// Stand-in for the DevExpress class DevExpress.Diagram.Core.DiagramColorPalette.
using System.Collections.Generic;
using System.Windows.Media;

namespace DevExpress.Diagram.Core {
	public class DiagramColorPalette {
		public DiagramColorPalette(IDictionary<DiagramThemeColorId, System.Drawing.Color> colors) {
			Colors = colors;
		}
		public IDictionary<DiagramThemeColorId, System.Drawing.Color> Colors { get; private set; }
	}
}
