/*
 * Maps a nullable boolean to Visible when it equals the configured VisibleState and to Collapsed
 * otherwise. The converter is one-way and acts as its own markup extension.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class NullableBoolToVisibilityConverter : MarkupExtension, IValueConverter {
        public bool? VisibleState { get; set; }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            var nullableBoolValue = (bool?)value;
            // Lifted equality treats null as a value: with VisibleState null, a null input is
            // Visible while false or true is Collapsed.
            return nullableBoolValue == VisibleState ? Visibility.Visible : Visibility.Collapsed;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider) {
            return this;
        }
    }
}
