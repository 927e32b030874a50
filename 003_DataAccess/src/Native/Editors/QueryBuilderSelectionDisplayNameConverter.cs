/*
 * Binding converter that shows a localized default name when the bound value is null and passes
 * any other value through unchanged, in both directions. The markup extension lets XAML create a
 * new converter instance inline.
 */
using System;
using System.Windows.Data;
using DevExpress.DataAccess.Localization;
using DevExpress.Xpf.Core.Native;
namespace DevExpress.Xpf.DataAccess.Native.Editors {
	public class QueryBuilderSelectionDisplayNameConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			return value??DataAccessLocalizer.GetString(DataAccessStringId.DataItem_DefaultName);
		}
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			return value;
		}
	}
	public class QueryBuilderSelectionDisplayNameConverterExtension : System.Windows.Markup.MarkupExtension {
		public override object ProvideValue(IServiceProvider serviceProvider) {
			return new QueryBuilderSelectionDisplayNameConverter();
		}
	}
}
