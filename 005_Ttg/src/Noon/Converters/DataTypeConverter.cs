using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;


namespace Jalbebex.Ttg.Noon.Converters
{
    /// <summary>
    /// Converts a value to a data type.
    /// </summary>
    public class DataTypeConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value has no runtime type, so null is passed on to the target instead of
            // calling GetType on it.
            if (value == null)
            {
                return null;
            }

            // Yields the runtime type of the instance, not the declared type of the source
            // property, so a derived object reports its own type.
            return value.GetType();
        }

        /// <summary>
        /// Converts a value back; this is not supported.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>Never returns.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Bindings that use this converter must be one-way, because a Type cannot be turned
            // back into the source value.
            throw new NotSupportedException();
        }
    }
}
