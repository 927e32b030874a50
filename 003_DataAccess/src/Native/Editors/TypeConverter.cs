/*
 * Turns a Type into a display name for WPF bindings, with a markup extension that creates the
 * converter from XAML.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class TypeToDisplayMemberConverter : IValueConverter {
        /// <summary>
        /// A non-Type value gives null. A type listed in ListsWithNamesValues.ParameterTypes gives
        /// its mapped name; any other type gives its short Name, so a class Order gives Order.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            Type dbType = value as Type;
            if(dbType == null) return null;
            if(!ListsWithNamesValues.ParameterTypes.ContainsKey(dbType))
                return dbType.Name;
            return ListsWithNamesValues.ParameterTypes[dbType];
        }
        /// <summary>
        /// One-way only: ConvertBack throws, so bindings must not write back through this
        /// converter.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) { throw new NotSupportedException(); }
    }
    public class TypeToDisplayMemberConverterExtension : MarkupExtension {
        public override object ProvideValue(IServiceProvider serviceProvider) {
            return new TypeToDisplayMemberConverter();
        }
    }
}
