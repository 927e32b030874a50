// Stand-in for the DevExpress class DevExpress.Xpf.Editors.Filtering.OperatorPropertyNameConverter.
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace DevExpress.Xpf.Editors.Filtering {
	public class OperatorPropertyNameConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			var property = value as DevExpress.Data.Filtering.OperandProperty;
			return property == null ? null : property.PropertyName;
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			return new DevExpress.Data.Filtering.OperandProperty((string)value);
		}
	}
}
