// Stand-in for the DevExpress interface DevExpress.Data.Controls.ExpressionEditor.IExpressionEditorView.
using DevExpress.Data;
using DevExpress.Data.Controls.ExpressionEditor;
using DevExpress.Data.Filtering;

namespace DevExpress.Data.Controls.ExpressionEditor {
	public interface IExpressionEditorView : DevExpress.DataAccess.Wizard.Services.IView<IExpressionEditorPresenter> {
		string ExpressionString { get; set; }
	}
}
