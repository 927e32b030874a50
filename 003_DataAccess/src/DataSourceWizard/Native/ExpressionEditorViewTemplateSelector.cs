/*
 * Chooses which data template displays an expression editor view model.
 */
namespace DevExpress.Xpf.DataAccess.DataSourceWizard.Native {
	using System.Windows;
	using System.Windows.Controls;
	using DevExpress.Xpf.DataAccess.Native.Editors;

	public class ExpressionEditorViewTemplateSelector : DataTemplateSelector {
		public DataTemplate ExpressionEditorControlTemplate { get; set; }
		public DataTemplate ExpressionEditorTemplate { get; set; }

		public override DataTemplate SelectTemplate(object item, DependencyObject container) {
			var expressionEditorView = item as ExpressionEditorViewModel;
			// Items that are not an ExpressionEditorViewModel get no template. With
			// UseLegacyExpressionEditor false the control template is chosen; with true,
			// ExpressionEditorTemplate.
			if(expressionEditorView == null) return null;
			return !expressionEditorView.UseLegacyExpressionEditor ? ExpressionEditorControlTemplate : ExpressionEditorTemplate;
		}
	}
}
