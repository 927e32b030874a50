// Stand-in for the DevExpress class DevExpress.Xpf.Editors.Filtering.FirstToCollapsedConverter.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace DevExpress.Xpf.Editors.Filtering {
	public class FirstToCollapsedConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			return value is int && (int)value == 0 ? Visibility.Collapsed : Visibility.Visible;
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotSupportedException();
		}
	}
}
