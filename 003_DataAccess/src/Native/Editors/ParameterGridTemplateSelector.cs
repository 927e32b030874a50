/*
 * Chooses the editor template for a parameter grid cell. Rows that are not ParameterViewModel get
 * none. Expression parameters get ButtonEditTemplate, and all others get the template the base
 * class maps from the declared Type.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.DataAccess.DataSourceWizard;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;

namespace DevExpress.Xpf.DataAccess.Native.Editors {

    public class ParameterGridTemplateSelector : TemplateSelectorBase {
        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            var viewModel = ((EditGridCellData)item).RowData.Row as ParameterViewModel;
            if(viewModel == null)
                return null;
            if(viewModel.IsExpression) {
                return ButtonEditTemplate;
            }
            return GetDataTemplate(viewModel.Type);
        }
    }
}
