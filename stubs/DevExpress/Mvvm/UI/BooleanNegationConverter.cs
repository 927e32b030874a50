// Stand-in for the DevExpress class DevExpress.Mvvm.UI.BooleanNegationConverter.
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace DevExpress.Mvvm.UI {
	public class BooleanNegationConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			return !(value is bool && (bool)value);
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			return !(value is bool && (bool)value);
		}
	}
}
