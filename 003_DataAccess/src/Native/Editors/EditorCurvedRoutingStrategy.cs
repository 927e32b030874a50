/*
 * Routes editor diagram connectors with a single shared right-angle strategy that draws one
 * vertical run near each end of a connector. GetRoutePoints takes the X midway between the begin
 * and end points, and ChooseX moves each end's run outward or inward by at least MARGIN, depending
 * on where the slot sits relative to its owning item. Shape avoidance is turned off, and
 * GetValidatedRoute returns null. Dragging a middle point simply replaces that point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Diagram.Core.Routing;
using DevExpress.Xpf.Diagram;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
	public class EditorCurvedRoutingStrategy : RightAngleRoutingStrategy {
		const int MARGIN = 20;
		static EditorCurvedRoutingStrategy instance;
		
		/// <summary>
		/// Example in left-to-right flow: a slot at X 100 that is past the item's left padding
		/// counts as outward. With a midpoint of 180 the result is max(120, 180) = 180; with a
		/// midpoint of 110 it is 120, so the run still clears the slot by MARGIN.
		/// </summary>
		static double ChooseX(Control control, DevExpress.Diagram.Core.Native.ConnectorPointInfo slot, double basePointX, double midPointX) {
			var item = (DiagramItem)slot.Item.ParentItem();
			// In right-to-left flow the test is mirrored: the point counts as outward only when it
			// lies past the item's right padding edge.
			bool invertedConvention = control.FlowDirection == FlowDirection.RightToLeft;
			bool outward = invertedConvention ? 
				basePointX > item.Position.X + item.RenderSize.Width - item.Padding.Right - 1 : 
				basePointX > item.Position.X + item.Padding.Left + 1;
			// Inward slots step left, landing at least MARGIN left of the slot, or farther if the
			// midpoint lies further left.
			if (!outward) return Math.Min(basePointX - MARGIN, midPointX);
			return Math.Max(basePointX + MARGIN, midPointX);
		}

		EditorCurvedRoutingStrategy() {
			AvoidShapes = false;
			ItemMargin = MARGIN;
		}
		
		/// <summary>
		/// The instance is created on first access and then shared by every caller.
		/// </summary>
		public static EditorCurvedRoutingStrategy Instance { get { return instance ?? (instance = new EditorCurvedRoutingStrategy()); } }	
		
		protected override IEnumerable<Point> GetRoutePoints(IDiagramControl diagram, IEnumerable<IDiagramItem> items, DevExpress.Diagram.Core.Native.ConnectorProxy proxy) {
			var basePoint = proxy.ActualPoint(ConnectorPointType.Begin);
			var targetPoint = proxy.ActualPoint(ConnectorPointType.End);
			var basePointX = basePoint.X;
			var targetPointX = targetPoint.X;
			var midPointX = (basePointX + targetPointX) / 2;
			var control = (Control)diagram;
			var x1 = ChooseX(control, proxy.Begin, basePoint.X, midPointX);
			var x2 = ChooseX(control,  proxy.End, targetPoint.X, midPointX);
			// Each returned point keeps the Y of its own connector end, so each bend sits level
			// with the end it belongs to.
			return new List<Point> { new Point(x1, basePoint.Y), new Point(x2, targetPoint.Y) };
		}

		protected override IEnumerable<Point> GetValidatedRoute(IDiagramControl diagram, IEnumerable<IDiagramItem> items, DevExpress.Diagram.Core.Native.ConnectorProxy connectorProxy) {
			return null;
		}

		protected override IEnumerable<Point> OnMoveMiddlePoint(DevExpress.Diagram.Core.Native.ConnectorProxy proxy, int pointIndex, Point point) {
			return proxy.Points.SetElementAt(pointIndex, point);
		}
	}
}
