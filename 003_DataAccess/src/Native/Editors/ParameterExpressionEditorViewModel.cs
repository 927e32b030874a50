/*
 * Declares an inheritable GroupByQuery attached flag for ParametersEditor2. Adds a template
 * selector that picks the legacy expression editor template or the control-based one, according to
 * each row's UseLegacyExpressionEditor.
 */
using System.Windows.Controls;
using DevExpress.Mvvm.UI.Native;
using DevExpress.DataAccess.Native.ParametersGrid;
using System.Windows;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Grid;
using System.Linq.Expressions;
using DevExpress.Mvvm.Native;
using DevExpress.DataAccess.UI;
using DevExpress.Mvvm.UI.Interactivity;
using System.Data;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public abstract class ParameterEditorExtensions : DependencyObject {
        public static readonly DependencyProperty GroupByQueryProperty;

        /// <summary>
        /// Registered with default false and the Inherits option, so elements inside an editor read
        /// the value set on an ancestor.
        /// </summary>
        static ParameterEditorExtensions() {
            DependencyPropertyRegistrator<ParameterEditorExtensions>.New()
                .RegisterAttached<ParametersEditor2, bool>(editor => GetGroupByQuery(editor), out GroupByQueryProperty, false, FrameworkPropertyMetadataOptions.Inherits);
        }

        public static bool GetGroupByQuery(ParametersEditor2 editor) {
            return (bool)editor.GetValue(GroupByQueryProperty);
        }

        public static void SetGroupByQuery(ParametersEditor2 editor, bool value) {
            editor.SetValue(GroupByQueryProperty, value);
        }
    }

    public class ParameterExpressionEditorViewTemplateSelector2 : DataTemplateSelector {
        public DataTemplate ExpressionEditorControlTemplate { get; set; }

        public DataTemplate ExpressionEditorTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            // A direct cast: an item that is not an ExpressionEditorViewModel throws rather than
            // falling back to a template.
            var row = (ExpressionEditorViewModel)item;

            if(!row.UseLegacyExpressionEditor)
                return ExpressionEditorControlTemplate;

            return ExpressionEditorTemplate;
        }
    }
}
