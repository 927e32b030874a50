/*
 * Chooses the connector arrow shape for a query-builder join line from the join's type. The
 * converter is one-way and acts as its own markup extension.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using DevExpress.Diagram.Core;
using DevExpress.DataAccess.Native.Sql.QueryBuilder;
using DevExpress.DataAccess.Sql;
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.DataAccess.QueryBuilder;
using DevExpress.Xpo.DB;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class JoinTypeToConnectorArrowTypeConverter : MarkupExtension, IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // An inner join gets a FilledDot arrow, and every other join type gets Filled90, so
            // inner joins are visually distinct from the rest.
            return (value as QueryBuilderColumnsConnector).With(x => x.Join).With(x => x.Type == JoinType.Inner ? ArrowDescriptions.FilledDot : ArrowDescriptions.Filled90);
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider) {
            return this;
        }
    }
}
