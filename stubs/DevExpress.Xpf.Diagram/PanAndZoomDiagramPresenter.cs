// Stand-in for the DevExpress class DevExpress.Xpf.Diagram.PanAndZoomDiagramPresenter.
using System.Windows;
using System.Windows.Media;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Xpf.Diagram.Themes;

namespace DevExpress.Xpf.Diagram {
	partial class PanAndZoomDiagramPresenter {
		void DrawCanvasRegionPage(DrawingContext drawingContext, Rect rect) {
			drawingContext.DrawRectangle(null, new Pen(Brushes.Gray, 1), rect);
		}
	}
}
