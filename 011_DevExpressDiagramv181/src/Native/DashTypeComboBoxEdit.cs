/*
 * Maps a dash array to the matching predefined dash type description and back, so a combo box can
 * show a named dash style while typed text for the same array still round-trips. Convert records
 * the last array it received, and ConvertBack uses that record to accept text only when the text
 * parses to that array.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;

namespace DevExpress.Xpf.Diagram.Native {
    public class DashTypeDescriptionConverter : MarkupExtension, IValueConverter {
        /// <summary>
        /// This holds the last non-null array passed to Convert. ConvertBack returns null for any
        /// text until Convert has run on this instance.
        /// </summary>
        DiagramDoubleCollection currentDashArray;
        public override object ProvideValue(IServiceProvider serviceProvider) {
            return this;
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if(value == null)
                return null;
            currentDashArray = (DiagramDoubleCollection)value;
            // Arrays are compared element by element, and the first matching description wins. An
            // array that matches no predefined type yields null.
            return DashTypeDescriptions.DashTypes.FirstOrDefault(x => currentDashArray.SequenceEqual(x.DashArray));
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            if(value is DashTypeDescription)
                return ((DashTypeDescription)value).DashArray;
            // The current culture's list separator is swapped for the invariant one before
            // parsing, so text written with local separators parses the same way as invariant
            // text.
            if(value is string && currentDashArray != null && DiagramDoubleCollection.Parse(((string)value).Replace(Tokenizer.GetNumericListSeparator(CultureInfo.CurrentCulture), Tokenizer.GetNumericListSeparator(CultureInfo.InvariantCulture))).SequenceEqual(currentDashArray))
                return currentDashArray;
            return null;
        }
    }
}
