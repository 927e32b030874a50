/*
 * Supplies XAML with the sort-direction choices as a list of key/caption pairs, Ascending first
 * and then Descending, with captions read from the UI localizer.
 */
using DevExpress.DataAccess.UI.Localization;
using System.Windows.Markup;
using ListSortDirection = System.ComponentModel.ListSortDirection;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class ListSortDirectionEnumItemsSource : MarkupExtension {
        public override object ProvideValue(System.IServiceProvider serviceProvider) {
            // Keys are nullable ListSortDirection values. A new list is built on each evaluation,
            // so captions follow the localizer's current strings at that time.
            var result = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<System.ComponentModel.ListSortDirection?, string>> {
                new System.Collections.Generic.KeyValuePair<System.ComponentModel.ListSortDirection?, string>(ListSortDirection.Ascending, DataAccessUILocalizer.GetString(DataAccessUIStringId.SortingTypeAscending)),
                new System.Collections.Generic.KeyValuePair<System.ComponentModel.ListSortDirection?, string>(ListSortDirection.Descending, DataAccessUILocalizer.GetString(DataAccessUIStringId.SortingTypeDescending))
            };
            return result;
        }
    }
}
