// Stand-in for the DevExpress class DevExpress.Xpf.Core.StringIdConverter.
using System;
using System.Globalization;

namespace DevExpress.Xpf.Core {
	public abstract class StringIdConverter<T> : System.Windows.Data.IValueConverter where T : struct {
		protected abstract DevExpress.Utils.Localization.XtraLocalizer<T> Localizer { get; }
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			return value is T ? Localizer.GetLocalizedString((T)value) : value;
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotSupportedException();
		}
	}
}
