/*
 * Chooses between two expression editor templates according to the editor attached to the item's
 * content.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class ParameterExpressionEditorViewTemplateSelector : DataTemplateSelector {
        public DataTemplate ExpressionEditorControlTemplate { get; set; }
        public DataTemplate ExpressionEditorTemplate { get; set; }

        /// <summary>
        /// Returns null, meaning no template, when the item is not a UITypeEditorValue or no editor
        /// is attached. When the editor's UseLegacyExpressionEditor is true, the legacy template is
        /// picked. The direct cast throws if Content is not a DependencyObject.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            var containerValue = item as UITypeEditorValue;
            if(containerValue == null)
                return null;
            var p = ParametersEditor2.GetEditor((DependencyObject)containerValue.Content);
            if(p == null) return null;
            return p.UseLegacyExpressionEditor ? ExpressionEditorTemplate : ExpressionEditorControlTemplate;
        }
    }
}
