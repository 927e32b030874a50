// Stand-in for the DevExpress class DevExpress.Data.ExpressionEditor.ExpressionEditorLogic.
using System;
using System.Collections.Generic;
using DevExpress.Data;
using DevExpress.Data.Controls.ExpressionEditor;
using DevExpress.Data.Filtering;

namespace DevExpress.Data.ExpressionEditor {
	public class ExpressionEditorLogic {
		protected readonly IExpressionEditor editor;
		protected readonly object contextInstance;
		readonly Dictionary<string, string> parameters = new Dictionary<string, string>();
		readonly Dictionary<string, string> fields = new Dictionary<string, string>();
		public ExpressionEditorLogic(IExpressionEditor editor, object contextInstance) {
			this.editor = editor;
			this.contextInstance = contextInstance;
		}
		protected IExpressionEditor Editor { get { return editor; } }
		public void Initialize() {
			parameters.Clear();
			fields.Clear();
			FillParametersTable(parameters);
			FillFieldsTable(fields);
			editor.ExpressionText = GetExpressionMemoEditText();
		}
		public IEnumerable<string> ParameterNames { get { return parameters.Keys; } }
		public IEnumerable<string> FieldNames { get { return fields.Keys; } }
		public object[] InputTypes { get { return GetListOfInputTypesObjects(); } }
		protected internal virtual void FillParametersTable(Dictionary<string, string> itemsTable) {
		}
		protected internal virtual void FillFieldsTable(Dictionary<string, string> itemsTable) {
		}
		protected virtual object[] GetListOfInputTypesObjects() {
			return new object[0];
		}
		protected virtual string GetExpressionMemoEditText() {
			return editor.ExpressionText;
		}
		protected virtual bool ValidateExpression() {
			try {
				ValidateExpressionEx(GetExpression());
				return true;
			} catch(Exception e) {
				ShowError(e);
				return false;
			}
		}
		protected virtual void ValidateExpressionEx(string expression) {
		}
		protected virtual void ShowError(Exception exception) {
		}
		public string GetExpression() {
			return editor.ExpressionText;
		}
		public bool CanCloseWithOKResult() {
			return ValidateExpression();
		}
	}
}
