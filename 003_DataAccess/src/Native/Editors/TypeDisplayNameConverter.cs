/*
 * Multi-value converter that asks the parameters grid view model for a row's display name.
 * values[0] is the grid model and values[1] the parameter row. It is also a markup extension that
 * returns itself, so it can be used inline in XAML.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using DevExpress.DataAccess.UI;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class TypeDisplayNameConverter : MarkupExtension, IMultiValueConverter {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            // Any null or unset binding value, as during template loading, yields null instead of
            // a cast failure.
            if(values.Any(x => x == null || x == DependencyProperty.UnsetValue))
                return null;
            var gridModel = ((IParametersGridViewModel)values[0]);
            var row = (IParameterViewModel)values[1];
            return gridModel.GetDisplayName(row);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            // The conversion is one-way; writing back is unsupported.
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider) {
            return this;
        }
    }
}
