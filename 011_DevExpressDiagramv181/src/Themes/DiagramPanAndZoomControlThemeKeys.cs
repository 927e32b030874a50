/*
 * Lists four Brush keys for the pan-and-zoom control: the client and preview frame borders, the
 * presenter background and the zoom track bar background.
 */
using System.Windows;
using System.Windows.Media;
using DevExpress.Xpf.Core;

namespace DevExpress.Xpf.Diagram.Themes {
	public enum DiagramPanAndZoomControlThemeKeys {
		[ResourceId(typeof(Brush))]
		ClientFrameBorderBrush,
		[ResourceId(typeof(Brush))]
		PreviewFrameBorderBrush,
		[ResourceId(typeof(Brush))]
		PresenterBackground,
		[ResourceId(typeof(Brush))]
		ZoomTrackBarBackground
	}
}
