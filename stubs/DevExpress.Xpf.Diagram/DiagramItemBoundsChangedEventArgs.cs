// Stand-in for the DevExpress class DevExpress.Xpf.Diagram.DiagramItemBoundsChangedEventArgs.
using System;
using System.Windows;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Diagram.Native;

namespace DevExpress.Xpf.Diagram {
	public class DiagramItemBoundsChangedEventArgs : EventArgs {
		public DiagramItemBoundsChangedEventArgs(Point newPosition, Size newSize) {
			NewPosition = newPosition;
			NewSize = newSize;
		}
		public Point NewPosition { get; private set; }
		public Size NewSize { get; private set; }
	}

	public class DiagramClosedEditorEventArgs : EventArgs {
		public DiagramClosedEditorEventArgs(string oldValue, string newValue) {
			OldValue = oldValue;
			NewValue = newValue;
		}
		public string OldValue { get; private set; }
		public string NewValue { get; private set; }
	}
}
