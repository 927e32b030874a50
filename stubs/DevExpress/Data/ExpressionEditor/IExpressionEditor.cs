// Stand-in for the DevExpress interface DevExpress.Data.ExpressionEditor.IExpressionEditor.
using DevExpress.Data;

namespace DevExpress.Data.ExpressionEditor {
	public interface IExpressionEditor {
		string GetResourceString(string stringId);
		string ExpressionText { get; set; }
	}
}
