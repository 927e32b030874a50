/*
 * Converts a MySQL SSL mode value into a localized display string for WPF bindings. It can be used
 * directly as a markup extension and only works one way.
 */
namespace DevExpress.Xpf.DataAccess.Native
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Markup;

    using DevExpress.DataAccess.ConnectionParameters;

    public class MySqlSSLModeToDisplayNameConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Returns itself, so XAML can use the converter inline without declaring it as a resource.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a boxed MySqlSslMode, including null, gives null.
            var sslMode = value as MySqlSslMode?;
            if(sslMode == null)
                return null;

            switch(sslMode.Value) {
                case MySqlSslMode.Default:
                    return DevExpress.DataAccess.UI.Localization.DataAccessUILocalizerExtensions.GetString(DevExpress.DataAccess.UI.Localization.DataAccessUIStringId.ConnectionProperties_SslModeDefault);
                // Every mode other than Default, whatever its value, is shown with the "none"
                // string.
                default:
                    return DevExpress.DataAccess.UI.Localization.DataAccessUILocalizerExtensions.GetString(DevExpress.DataAccess.UI.Localization.DataAccessUIStringId.ConnectionProperties_SslModeNone);
            }
        }


        /// <summary>
        /// Converting a display string back to a mode is not supported and throws.
        /// </summary>
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
