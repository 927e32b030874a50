// Stand-in for the DevExpress class DevExpress.Xpf.Grid.EditorEventArgs.
using System.Threading;
using System.Windows;
using DevExpress.Data;

namespace DevExpress.Xpf.Grid {
	public class EditorEventArgs : RoutedEventArgs {
		public EditorEventArgs(GridColumn column, object row, DevExpress.Xpf.Editors.BaseEdit editor) {
			Column = column;
			Row = row;
			Editor = editor;
		}
		public GridColumn Column { get; private set; }
		public object Row { get; private set; }
		public DevExpress.Xpf.Editors.BaseEdit Editor { get; private set; }
	}
}
