// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.AxisLine.
using System;
using System.Windows;

namespace DevExpress.Diagram.Core.Native {
	public class AxisLine {
		public AxisLine(Point from, Point to) {
			From = from;
			To = to;
		}
		public Point From { get; private set; }
		public Point To { get; private set; }
		public AxisLine CorrectForRender() {
			return new AxisLine(new Point(Math.Round(From.X) + 0.5, Math.Round(From.Y) + 0.5), new Point(Math.Round(To.X) + 0.5, Math.Round(To.Y) + 0.5));
		}
	}
}
