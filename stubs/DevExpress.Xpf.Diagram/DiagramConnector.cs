// Stand-in for the DevExpress class DevExpress.Xpf.Diagram.DiagramConnector.
using System;
using System.Linq;
using System.Windows;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Diagram.Native;

namespace DevExpress.Xpf.Diagram {
	public class DiagramConnector : DiagramItem, IDiagramConnector {
		public static readonly DependencyProperty TypeProperty = DependencyProperty.Register("Type", typeof(ConnectorType), typeof(DiagramConnector), new PropertyMetadata(ConnectorType.RightAngle));
		public static readonly DependencyProperty CanDragBeginPointProperty = DependencyProperty.Register("CanDragBeginPoint", typeof(bool?), typeof(DiagramConnector), new PropertyMetadata(null));
		public static readonly DependencyProperty CanDragEndPointProperty = DependencyProperty.Register("CanDragEndPoint", typeof(bool?), typeof(DiagramConnector), new PropertyMetadata(null));
		public ConnectorType Type { get { return (ConnectorType)GetValue(TypeProperty); } set { SetValue(TypeProperty, value); } }
		public bool? CanDragBeginPoint { get { return (bool?)GetValue(CanDragBeginPointProperty); } set { SetValue(CanDragBeginPointProperty, value); } }
		public bool? CanDragEndPoint { get { return (bool?)GetValue(CanDragEndPointProperty); } set { SetValue(CanDragEndPointProperty, value); } }
		/// <summary>
		/// BeginItem, EndItem, BeginPoint, EndPoint and Points are plain auto-properties in this
		/// stub, so setting them sends no change notification and they cannot be binding targets,
		/// unlike DevExpress, where they are dependency properties.
		/// </summary>
		public IDiagramItem BeginItem { get; set; }
		public IDiagramItem EndItem { get; set; }
		public Point BeginPoint { get; set; }
		public Point EndPoint { get; set; }
		public DiagramPointCollection Points { get; set; } = new DiagramPointCollection();
		public void UpdateRoute() {
			var diagram = GetDiagram();
			var strategy = diagram == null ? null : diagram.Controller.GetRoutingStrategy(Type);
			if(strategy == null)
				return;
			var proxy = new ConnectorProxy(new ConnectorPointInfo(BeginItem, BeginPoint), new ConnectorPointInfo(EndItem, EndPoint), Points);
			Points = new DiagramPointCollection(strategy.GetRoute(diagram, diagram.Items.SelectMany(x => x.GetSelfAndChildren()), proxy) ?? Points);
		}
	}
}
