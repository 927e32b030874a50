/*
 * Builds the display text for a query-builder condition from a multi-binding. values[0] is the
 * ConditionStringInfo, values[1] an IDisplayNameProvider and values[2] a flag that turns
 * localization on. Column names are either used raw or first mapped through the provider. The
 * result is then formatted with the localized pattern named by the condition's Format. The
 * converter is one-way and serves as its own markup extension.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using DevExpress.Data;
using DevExpress.DataAccess.Localization;
using DevExpress.DataAccess.Native.Sql.QueryBuilder;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class ConditionStringInfoToDisplayTextConverter : MarkupExtension, IMultiValueConverter {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            ConditionStringInfo conditionStringInfo = values[0] as ConditionStringInfo;
            if(conditionStringInfo == null) {
                return null;
            }
            IEnumerable<ConditionStringInfo.ColumnInfo> columns = conditionStringInfo.Columns;
            // Any null or UnsetValue among all bound values, or a false flag in values[2], falls
            // back to raw table and column names rather than failing.
            if(values.Any((x) => (x == null || x == DependencyProperty.UnsetValue)) || !(bool)values[2]) {
                return FormatColumns(columns, conditionStringInfo.JoinType, DataAccessLocalizer.GetString(conditionStringInfo.Format));
            }
            IDisplayNameProvider displayNameProvider = (IDisplayNameProvider)values[1];
            // A table is looked up by the one-element path {Table} and a column by {Table,
            // Column}; when the provider returns null, the raw name is kept.
            IEnumerable<ConditionStringInfo.ColumnInfo> localizedColumns = 
                columns.Select((x) => new ConditionStringInfo.ColumnInfo(
                    displayNameProvider.GetFieldDisplayName(new string[] { x.Table }) ?? x.Table,
                    displayNameProvider.GetFieldDisplayName(new string[] { x.Table, x.Column }) ?? x.Column));
            return FormatColumns(localizedColumns, conditionStringInfo.JoinType, DataAccessLocalizer.GetString(conditionStringInfo.Format));
        }


        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();
        }
        public override object ProvideValue(IServiceProvider serviceProvider) {
            return this;
        }


        static object FormatColumns(IEnumerable<ConditionStringInfo.ColumnInfo> columns, string joinType, string formatString) {
            // string.Join calls ToString on each ColumnInfo, placing the localized connector text
            // between items.
            var columnsString = string.Join(DataAccessLocalizer.GetString(DataAccessStringId.QueryBuilderColumnsConnectorAndSeparator), columns);
            // Without a join type the pattern receives the columns as {0}; with one, the join type
            // is {0} and the columns are {1}, so the localized pattern must match that shape.
            if(joinType == null) {
                return string.Format(formatString, columnsString);
            }
            return string.Format(formatString, joinType, columnsString);
        }
    }
}
