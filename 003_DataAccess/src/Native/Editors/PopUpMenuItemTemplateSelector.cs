/*
 * Chooses a menu item template. A FilterColumnWithCommand whose field name equals the localized
 * QueryFilter_BindTo string gets SubItemTemplate. Every other item, including null and any other
 * type, gets ItemTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.DataAccess.UI.Localization;

namespace DevExpress.Xpf.DataAccess.Native.Editors
{
    public class PopUpMenuItemTemplateSelector : DataTemplateSelector {
        public DataTemplate ItemTemplate { get; set; }
        public DataTemplate SubItemTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            var innerCollection = item as FilterColumnWithCommand;
            return innerCollection != null && innerCollection.FilterColumn.FieldName == DataAccessUILocalizer.GetString(DataAccessUIStringId.QueryFilter_BindTo)
                ? SubItemTemplate
                : ItemTemplate;
        }
    }
}
