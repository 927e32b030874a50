// Stand-in for the DevExpress class DevExpress.Diagram.Core.Layout.TreeLayoutSettings.
using System.Windows.Media.Imaging;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;

namespace DevExpress.Diagram.Core.Layout {
	public class TreeLayoutSettings {
		public TreeLayoutSettings(double horizontalSpacing, double verticalSpacing, LayoutDirection direction, bool isCompact, Alignment alignment) {
			HorizontalSpacing = horizontalSpacing;
			VerticalSpacing = verticalSpacing;
			Direction = direction;
			IsCompact = isCompact;
			Alignment = alignment;
		}
		public double HorizontalSpacing { get; private set; }
		public double VerticalSpacing { get; private set; }
		public LayoutDirection Direction { get; private set; }
		public bool IsCompact { get; private set; }
		public Alignment Alignment { get; private set; }
	}
}
