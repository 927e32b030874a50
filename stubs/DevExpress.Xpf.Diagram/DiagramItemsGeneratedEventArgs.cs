// Stand-in for the DevExpress class DevExpress.Xpf.Diagram.DiagramItemsGeneratedEventArgs.
using System;
using System.Collections.Generic;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Diagram.Native;

namespace DevExpress.Xpf.Diagram {
	public class DiagramItemsGeneratedEventArgs : EventArgs {
		public DiagramItemsGeneratedEventArgs(IEnumerable<IDiagramItem> items) {
			Items = items;
		}
		public IEnumerable<IDiagramItem> Items { get; private set; }
	}

	public class DiagramCustomLayoutItemsEventArgs : EventArgs {
		public DiagramCustomLayoutItemsEventArgs(IEnumerable<IDiagramItem> items) {
			Items = items;
		}
		public IEnumerable<IDiagramItem> Items { get; private set; }
		public bool Handled { get; set; }
	}
}
