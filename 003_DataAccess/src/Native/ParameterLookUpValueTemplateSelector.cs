/*
 * Chooses a cell template for a parameter look-up value based on the runtime type of its Value.
 */
using System.Windows;
using DevExpress.Xpf.Grid;
using DevExpress.XtraReports.Parameters;
namespace DevExpress.Xpf.DataAccess.Native {
    public class ParameterLookUpValueTemplateSelector : TemplateSelectorBase {
        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            // The item is cast directly, so it must be EditGridCellData. Rows that are not a
            // LookUpValue, or that have a null Value, get no template.
            var lookUpValue = ((EditGridCellData)item).RowData.Row as LookUpValue;
            if(lookUpValue == null || lookUpValue.Value == null)
                return null;
            return GetDataTemplate(lookUpValue.Value.GetType());
        }
    }
}
