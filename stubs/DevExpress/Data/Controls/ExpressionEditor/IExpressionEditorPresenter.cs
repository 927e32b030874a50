// Stand-in for the DevExpress interface DevExpress.Data.Controls.ExpressionEditor.IExpressionEditorPresenter.
using DevExpress.Data;
using DevExpress.Data.Controls.ExpressionEditor;
using DevExpress.Data.Filtering;

namespace DevExpress.Data.Controls.ExpressionEditor {
	public interface IExpressionEditorPresenter {
		ExpressionEditorContext Context { get; }
	}
}
