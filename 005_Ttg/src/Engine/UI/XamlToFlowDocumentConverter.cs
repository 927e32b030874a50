/*
 * Binding converter that parses XAML text into a FlowDocument; null, non-string or empty values
 * give an empty document, and conversion back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Markup;

namespace Jalbebex.Ttg.Engine.UI
{
    /// <summary>
    /// Wandelt den XAML-Quelltext eines Hilfetextes (<see cref="Help.HelpFile"/>) in ein <see cref="FlowDocument"/>.
    /// </summary>
    public sealed class XamlToFlowDocumentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var xaml = value as string;
            // The parse result is cast, so XAML whose root is not a FlowDocument throws
            // InvalidCastException.
            return string.IsNullOrEmpty(xaml) ? new FlowDocument() : (FlowDocument)XamlReader.Parse(xaml);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
