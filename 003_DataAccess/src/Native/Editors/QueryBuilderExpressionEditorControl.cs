/*
 * Expression editor control that carries a Presenter dependency property and blocks saving blank
 * text.
 */
using DevExpress.Data.Controls.ExpressionEditor;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Xpf.ExpressionEditor;
using System.Windows;
namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class QueryBuilderExpressionEditorControl : ExpressionEditorControl {
        public static readonly DependencyProperty PresenterProperty;

        static QueryBuilderExpressionEditorControl() {
            DependencyPropertyRegistrator<QueryBuilderExpressionEditorControl>.New()
                .Register(d => d.Presenter, out PresenterProperty);
        }
        public IExpressionEditorPresenter Presenter {
            get { return (IExpressionEditorPresenter)GetValue(PresenterProperty); }
            set { SetValue(PresenterProperty, value); }
        }

        /// <summary>
        /// Saving needs both the base check and autocomplete text with at least one non-whitespace
        /// character, so empty or all-space text blocks the save.
        /// </summary>
        protected override bool CanSaveExpression() {
            return base.CanSaveExpression() && !string.IsNullOrWhiteSpace(AutoCompleteListViewModel.GetText());
        }
    }
}
