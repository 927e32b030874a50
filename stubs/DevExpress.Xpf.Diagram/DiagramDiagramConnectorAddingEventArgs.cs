// Stand-in for the DevExpress class DevExpress.Xpf.Diagram.DiagramDiagramConnectorAddingEventArgs.
using System;
using System.ComponentModel;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Diagram.Native;

namespace DevExpress.Xpf.Diagram {
	public class DiagramDiagramConnectorAddingEventArgs : CancelEventArgs {
		public DiagramDiagramConnectorAddingEventArgs(DiagramConnector connector, object dataItem) {
			Connector = connector;
			DataItem = dataItem;
		}
		public DiagramConnector Connector { get; private set; }
		public object DataItem { get; set; }
	}

	public class DiagramDiagramConnectorAddedEventArgs : EventArgs {
		public DiagramDiagramConnectorAddedEventArgs(DiagramConnector connector, object dataItem) {
			Connector = connector;
			DataItem = dataItem;
		}
		public DiagramConnector Connector { get; private set; }
		public object DataItem { get; set; }
	}
}
