/*
 * One-way converter, usable directly as a XAML markup extension, that maps a query parameter view
 * model to its QueryName.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.DataAccess.DataSourceWizard;
namespace DevExpress.Xpf.DataAccess.Native {
    public class ParameterViewModelToQueryNameConverter : MarkupExtension, IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // Any value that is not a QueryParameterViewModel, including null, converts to null.
            return MayBe.With(value as QueryParameterViewModel, (QueryParameterViewModel x) => x.QueryName);
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Returns the extension itself, so each XAML usage gets its own converter instance.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider) {
            return this;
        }
    }
}
