/*
 * Produces Visible only when the multi-binding's first value is a ConditionStringInfo and its
 * second is the ForeignKey FK state, and Collapsed otherwise. The markup extension hands XAML a
 * new converter instance each time it is used.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using DevExpress.DataAccess.Native.Sql.QueryBuilder;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
	public class ConditionAndFKStateToVisibilityConverter : IMultiValueConverter {
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			var condition = values[0] as ConditionStringInfo;
			// The as-cast to a nullable enum turns an unset or non-FKState value into null, which
			// never equals ForeignKey. The values array must still hold at least two entries, or
			// indexing throws.
			var fk = values[1] as SelectionItemData.FKState?;
			return (condition != null && fk == SelectionItemData.FKState.ForeignKey) ? Visibility.Visible : Visibility.Collapsed;
		}
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotSupportedException();
		}
	}

	public class ConditionAndFKStateToVisibilityConverterExtension : MarkupExtension {
		public override object ProvideValue(IServiceProvider serviceProvider) {
			return new ConditionAndFKStateToVisibilityConverter();
		}
	}
}
