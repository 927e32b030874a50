// Stand-in for the DevExpress class DevExpress.Xpf.Diagram.DiagramCursors.
using System.Windows.Input;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Diagram.Native;

namespace DevExpress.Xpf.Diagram {
	public static class DiagramCursors {
		public static readonly Cursor DefaultCursor = Cursors.Arrow;
		public static readonly Cursor HandPreview = Cursors.Hand;
		public static readonly Cursor HandDragPreview = Cursors.SizeAll;
		public static readonly Cursor DragRemove = Cursors.No;
		public static Cursor ToPlatformCursor(DiagramCursor cursor) {
			return cursor == DiagramCursor.Move ? Cursors.SizeAll : cursor == DiagramCursor.Hand ? Cursors.Hand : Cursors.Arrow;
		}
	}
}
