/*
 * One-way converter that turns an enum value into an items source listing every value of its enum
 * type.
 */
using System;
using System.Globalization;
using System.Windows.Data;
namespace DevExpress.Xpf.DataAccess.Native {
    public class EnumToItemsSourceConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // Null or non-enum input yields null. For example, a DayOfWeek value yields all seven
            // days.
            if(value == null || !value.GetType().IsEnum)
                return null;
            return Enum.GetValues(value.GetType());
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
