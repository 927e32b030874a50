/*
 * Produces the display name of a selected column in the query builder from a multi-binding. The
 * bound values are the raw name, an IDisplayNameProvider, a localization flag, the
 * SelectionItemData, and the list of all selection items. ConvertBack passes the edited text
 * straight back.
 */
using DevExpress.Data;
using DevExpress.DataAccess.Localization;
using DevExpress.DataAccess.Native.Sql.QueryBuilder;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class LegacyQueryBuilderViewSelectionDisplayNameConverter : MarkupExtension, IMultiValueConverter {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // An unset name or a missing selection item yields no text at all.
            if(values[0] == DependencyProperty.UnsetValue || values[3] == DependencyProperty.UnsetValue || values[3] == null) {
                return null;
            }
            var originalName = (string)values[0];
            // A null name means an expression column without a name, shown with the localized
            // default name.
            if(originalName == null) {
                return DataAccessLocalizer.GetString(DataAccessStringId.QueryBuilderColumnExpressionDefaultName);
            }
            // When the provider or flag is unset, the raw name is shown unlocalized.
            if(values[1] == DependencyProperty.UnsetValue || values[2] == DependencyProperty.UnsetValue) {
                return originalName;
            }
            var svm = (SelectionItemData)values[3];
            var idp = (IDisplayNameProvider)values[1];
            bool isLocalizationSourceModeDataSource = (bool)values[2];
            bool useDisplayNameProvider = isLocalizationSourceModeDataSource && idp != null;
            // A Parent of -1 marks a top-level item; otherwise the parent is found by matching its
            // Id in values[4].
            bool isFirstLevel = svm.Parent == -1;
            var originalParentData = ((IList<SelectionItemData>)values[4]).FirstOrDefault(x => x.Id == svm.Parent);
            // Example: column "Id" under parent "Orders" gives the path {"Orders", "Id"}; the
            // provider is asked for that path, and "Id" is shown if it returns null or
            // localization is off.
            var pair = isFirstLevel || originalParentData == null ? new string[] { originalName } : new string[] { originalParentData.Name, originalName };
            if(!useDisplayNameProvider)
                return pair.Last();
            return idp.GetFieldDisplayName(pair) ?? pair.Last();
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            return new[] { value };
        }
        public override object ProvideValue(IServiceProvider serviceProvider) {
            return this;
        }
    }

}
