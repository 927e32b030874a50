// Stand-in for the DevExpress interface DevExpress.Data.Controls.ExpressionEditor.IExpressionEditorView.
using DevExpress.Data;

namespace DevExpress.Data.Controls.ExpressionEditor {
	public interface IExpressionEditorView : DevExpress.DataAccess.UI.IView<IExpressionEditorPresenter> {
		string ExpressionString { get; set; }
	}
}
