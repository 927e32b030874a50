/*
 * Chooses a property-grid editor template from the runtime type of the row's current value. It
 * returns no template when the item is not RowData or its value is null.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.DataAccess.DataSourceWizard;
using DevExpress.Xpf.PropertyGrid;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class ParameterPropertyGridTemplateSelector : TemplateSelectorBase {
        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            var viewModel = item as RowData;
            if(viewModel != null && viewModel.Value != null) {
               return GetDataTemplate(viewModel.Value.GetType());
            }
            return null;
        }
    }
}
