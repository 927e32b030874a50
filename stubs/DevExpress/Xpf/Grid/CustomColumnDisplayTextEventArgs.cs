// Stand-in for the DevExpress class DevExpress.Xpf.Grid.CustomColumnDisplayTextEventArgs.
using System;

namespace DevExpress.Xpf.Grid {
	public class CustomColumnDisplayTextEventArgs : EventArgs {
		public CustomColumnDisplayTextEventArgs(GridColumn column, object row, object value, string displayText) {
			Column = column;
			Row = row;
			Value = value;
			DisplayText = displayText;
		}
		public GridColumn Column { get; private set; }
		public object Row { get; private set; }
		public object Value { get; private set; }
		public string DisplayText { get; set; }
	}
}
