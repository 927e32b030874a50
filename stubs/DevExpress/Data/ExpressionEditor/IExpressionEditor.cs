// Stand-in for the DevExpress interface DevExpress.Data.ExpressionEditor.IExpressionEditor.
using DevExpress.Data;
using DevExpress.Data.Controls.ExpressionEditor;
using DevExpress.Data.Filtering;

namespace DevExpress.Data.ExpressionEditor {
	public interface IExpressionEditor {
		string GetResourceString(string stringId);
		string ExpressionText { get; set; }
	}
}
