// Stand-in for the DevExpress class DevExpress.Xpf.ExpressionEditor.ExpressionEditorContextHelper.
using System.Collections.Generic;
using DevExpress.Data;
using DevExpress.Data.Controls.ExpressionEditor;
using DevExpress.Data.Filtering;

namespace DevExpress.Xpf.ExpressionEditor {
	public static class ExpressionEditorContextHelper {
		public static ExpressionEditorContext GetContext() {
			return GetContext(true, true, true);
		}
		public static ExpressionEditorContext GetContext(bool showFunctions, bool showOperators, bool showColumns, IEnumerable<ColumnInfo> columns) {
			var context = GetContext(showFunctions, showOperators, showColumns);
			if(columns != null)
				context.Columns.AddRange(columns);
			return context;
		}
		public static ExpressionEditorContext GetContext(bool showFunctions, bool showOperators, bool showColumns) {
			return new ExpressionEditorContext { ShowFunctions = showFunctions, ShowOperators = showOperators, ShowColumns = showColumns };
		}
	}
}
