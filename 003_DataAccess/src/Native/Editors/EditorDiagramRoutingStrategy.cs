/*
 * Routes connectors by adding a short horizontal stub beside each connector end that sits on an
 * item's left or right edge, and the router is exposed as one shared instance. GetRoutePoints
 * checks the begin end first and then the end end, so begin stubs are always yielded before end
 * stubs.
 */
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Diagram.Core.Routing;
using System.Collections.Generic;
using System.Windows;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class EditorDiagramRoutingStrategy : DiagramRoutingStrategy {
        static EditorDiagramRoutingStrategy instance;
        const int ConsoleLength = 12;

        EditorDiagramRoutingStrategy() {

        }

        /// <summary>
        /// The instance is created on first access and then reused for every later access.
        /// </summary>
        public static EditorDiagramRoutingStrategy Instance { get { return instance ?? (instance = new EditorDiagramRoutingStrategy()); } }

        /// <summary>
        /// Example: the begin item is at X 100 with width 50. A begin point at X 150 meets the
        /// right-edge test and yields X 162. A begin point at X 100 yields X 88. A begin point at X
        /// 120 yields nothing.
        /// </summary>
        protected override IEnumerable<Point> GetRoutePoints(IDiagramControl diagram, IEnumerable<IDiagramItem> items, ConnectorProxy proxy) {
            var points = proxy.ActualPoints();
            if(proxy.Begin.Item != null) {
                if(points.BeginPoint.X <= proxy.Begin.Item.DiagramPosition().X) {
                    yield return points.BeginPoint.OffsetX(-ConsoleLength);
                }
                if(points.BeginPoint.X >= proxy.Begin.Item.DiagramPosition().X + proxy.Begin.Item.Bounds().Width) {
                    yield return points.BeginPoint.OffsetX(ConsoleLength);
                }
            }
            if(proxy.End.Item != null) {
                if(points.EndPoint.X <= proxy.End.Item.DiagramPosition().X) {
                    yield return points.EndPoint.OffsetX(-ConsoleLength);
                }
                if(points.EndPoint.X >= proxy.End.Item.DiagramPosition().X + proxy.End.Item.Bounds().Width) {
                    yield return points.EndPoint.OffsetX(ConsoleLength);
                }
            }
        }
    }
}
