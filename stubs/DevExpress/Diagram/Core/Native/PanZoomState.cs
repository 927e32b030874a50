// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.PanZoomState.
using System.Windows;
using DevExpress.Xpf.Bars;

namespace DevExpress.Diagram.Core.Native {
	public class PanZoomState {
		public Point StartPoint { get; set; }
		public Rect StartClientBounds { get; set; }
		public double MapWidth { get; set; }
		public double MapHeight { get; set; }
		public PanZoomMouseAction MouseAction { get; set; }
	}

	public enum PanZoomMouseAction {
		None,
		Move,
		Resize
	}
}
