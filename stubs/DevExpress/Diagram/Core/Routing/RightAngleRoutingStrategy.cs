// Stand-in for the DevExpress class DevExpress.Diagram.Core.Routing.RightAngleRoutingStrategy.
using System.Collections.Generic;
using System.Windows;

namespace DevExpress.Diagram.Core.Routing {
	public class RightAngleRoutingStrategy : DiagramRoutingStrategy {
		public bool AvoidShapes { get; set; } = true;
		public double ItemMargin { get; set; }
		/// <summary>
		/// Ignores items, AvoidShapes and ItemMargin, unlike DevExpress, which routes around
		/// shapes: begin (0,0) and end (10,20) give bends (5,0) and (5,20).
		/// </summary>
		protected override IEnumerable<Point> GetRoutePoints(IDiagramControl diagram, IEnumerable<IDiagramItem> items, DevExpress.Diagram.Core.Native.ConnectorProxy proxy) {
			var begin = proxy.ActualPoint(ConnectorPointType.Begin);
			var end = proxy.ActualPoint(ConnectorPointType.End);
			var middleX = (begin.X + end.X) / 2;
			return new[] { new Point(middleX, begin.Y), new Point(middleX, end.Y) };
		}
		protected virtual IEnumerable<Point> GetValidatedRoute(IDiagramControl diagram, IEnumerable<IDiagramItem> items, DevExpress.Diagram.Core.Native.ConnectorProxy connectorProxy) {
			return GetRoutePoints(diagram, items, connectorProxy);
		}
		protected virtual IEnumerable<Point> OnMoveMiddlePoint(DevExpress.Diagram.Core.Native.ConnectorProxy proxy, int pointIndex, Point point) {
			return proxy.Points;
		}
	}
}
