/*
 * Lets each radio button bind to one enum member named in the converter parameter, checked when
 * the bound value equals that member.
 */
namespace Jalbebex.Ttg.Framework
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    using Jalbebex.Ttg.Engine.Diagnostics;

    // http://stackoverflow.com/questions/398341/how-can-i-bind-radiobuttons-to-an-enum
    public class EnumBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, [NotNull] CultureInfo culture)
        {
            if (value == null || parameter == null) return DependencyProperty.UnsetValue;

            Type valueType = value.GetType();
            if (!Enum.IsDefined(valueType, value)) return DependencyProperty.UnsetValue;

            string stringParameter = (string)parameter;
            // E.g. value Color.Red with parameter "Red" gives true, and with "Blue" gives false.
            return Enum.Parse(valueType, stringParameter).Equals(value);
        }

        public object ConvertBack(object value, [NotNull] Type targetType, object parameter, [NotNull] CultureInfo culture)
        {
            if (parameter == null) return DependencyProperty.UnsetValue;
            // Unchecking returns DoNothing, so the deselected button never writes to the source.
            if (false.Equals(value)) return Binding.DoNothing;

            string stringParameter = (string)parameter;
            // Takes the first generic argument, so targetType must be generic, such as
            // Nullable<TEnum>.
            return Enum.Parse(targetType.GetGenericArguments()[0], stringParameter);
        }
    }
}
