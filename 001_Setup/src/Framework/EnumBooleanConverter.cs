/*
 * Converts between an enum-typed property and a bool, so each of several bool bindings can stand
 * for the enum member named by its ConverterParameter.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Jalbebex.Deployment.Installer.Framework
{
    public class EnumBooleanConverter : IValueConverter
    {
        #region Converters

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || parameter == null)
                return DependencyProperty.UnsetValue;

            var enumType = value.GetType();
            // A value not defined in its enum, such as an out-of-range cast, gives UnsetValue
            // rather than false.
            if (!Enum.IsDefined(enumType, value))
                return DependencyProperty.UnsetValue;

            var parameterString = (string)parameter;
            var parameterValue = Enum.Parse(enumType, parameterString);

            // Enum.Parse throws for a parameter that names no member; value Install with parameter
            // "Install" gives true.
            return parameterValue.Equals(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only true writes back; false returns DoNothing, so unchecking one control leaves the
            // source unchanged.
            if (!Equals(value, true))
                return Binding.DoNothing;

            if (parameter == null)
                return DependencyProperty.UnsetValue;

            var parameterString = (string)parameter;
            // The enum type comes from the first generic argument of targetType, such as the TEnum
            // in Nullable<TEnum>.
            return Enum.Parse(targetType.GetGenericArguments()[0], parameterString);
        }

        #endregion
    }
}
