/*
 * Turns the available tables into TableDataItem entries paired with display names for a
 * multi-binding. values[0] holds the tables, values[1] an IDisplayNameProvider and values[2] the
 * localization flag. The converter is one-way and acts as its own markup extension.
 */
using DevExpress.Data;
using DevExpress.DataAccess.Native.Sql.QueryBuilder;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class TableToAliasedTableConverter : MarkupExtension, IMultiValueConverter {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // A null or unset table list yields null rather than an empty sequence.
            if(values[0] == null || values[0] == DependencyProperty.UnsetValue) {
                return null;
            }
            IEnumerable<AvailableItemData> avaibleTablesValue = (IEnumerable<AvailableItemData>)values[0];
            IDisplayNameProvider displayNameProvider = (IDisplayNameProvider)values[1];
            bool isLocalizationSourceModeDataSource = (bool)values[2];
            // The provider is used only when localization is on and a provider is present;
            // otherwise each item keeps its raw Name.
            bool useDisplayNameProvider = isLocalizationSourceModeDataSource && displayNameProvider != null;
            // Each table is looked up by the one-element path {Name}, falling back to Name on
            // null. Select is deferred, so new TableDataItem objects are created every time the
            // result is enumerated.
            return avaibleTablesValue.Select((x) => new TableDataItem(x, useDisplayNameProvider ? displayNameProvider.GetFieldDisplayName(new string[] { x.Name }) ?? x.Name : x.Name));
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();
        }
        public override object ProvideValue(IServiceProvider serviceProvider) {
            return this;
        }
    }

}
