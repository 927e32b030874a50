// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.QueryParameterExpressionEditorLogic.
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data;
using DevExpress.Data.Controls.ExpressionEditor;
using DevExpress.Data.Filtering;

namespace DevExpress.DataAccess.Native.Sql {
	public class QueryParameterExpressionEditorLogic : DevExpress.Data.ExpressionEditor.ExpressionEditorLogic {
		readonly IEnumerable<IParameter> parameters;
		public QueryParameterExpressionEditorLogic(DevExpress.Data.ExpressionEditor.IExpressionEditor editor, string expression, IEnumerable<IParameter> parameters) : base(editor, expression) {
			this.parameters = parameters ?? Enumerable.Empty<IParameter>();
		}
		protected internal override void FillParametersTable(Dictionary<string, string> itemsTable) {
			foreach(var parameter in parameters)
				itemsTable["?" + parameter.Name] = string.Empty;
		}
		protected override string GetExpressionMemoEditText() {
			return (string)contextInstance;
		}
	}
}
