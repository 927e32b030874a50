// Stand-in for the DevExpress class DevExpress.Xpf.Editors.Filtering.FilterColumn.
using System;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.Editors.Filtering {
	public class FilterColumn {
		public string FieldName { get; set; }
		public object ColumnCaption { get; set; }
		public Type ColumnType { get; set; }
	}
}
