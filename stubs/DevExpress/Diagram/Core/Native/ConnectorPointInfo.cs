// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.ConnectorPointInfo.
using System.Collections.Generic;
using System.Windows;

namespace DevExpress.Diagram.Core.Native {
	public class ConnectorPointInfo {
		public ConnectorPointInfo(IDiagramItem item, Point point) {
			Item = item;
			Point = point;
		}
		public IDiagramItem Item { get; private set; }
		public Point Point { get; private set; }
	}

	public class ConnectorPoints {
		public ConnectorPoints(Point beginPoint, Point endPoint) {
			BeginPoint = beginPoint;
			EndPoint = endPoint;
		}
		public Point BeginPoint { get; private set; }
		public Point EndPoint { get; private set; }
	}

	public class ConnectorProxy {
		public ConnectorProxy(ConnectorPointInfo begin, ConnectorPointInfo end, IEnumerable<Point> points) {
			Begin = begin;
			End = end;
			Points = points;
		}
		public ConnectorPointInfo Begin { get; private set; }
		public ConnectorPointInfo End { get; private set; }
		public IEnumerable<Point> Points { get; private set; }
		public Point ActualPoint(ConnectorPointType type) {
			var info = type == ConnectorPointType.Begin ? Begin : End;
			return info.Item == null ? info.Point : info.Item.DiagramPosition() + (Vector)info.Point;
		}
		public ConnectorPoints ActualPoints() {
			return new ConnectorPoints(ActualPoint(ConnectorPointType.Begin), ActualPoint(ConnectorPointType.End));
		}
	}
}
