/*
 * Computes a horizontal offset for a collapse button from six bound values. It is a one-way
 * multi-binding converter, and XAML can create it inline because ProvideValue returns the instance
 * itself.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using DevExpress.Diagram.Core.Native;

namespace DevExpress.Xpf.Diagram.Native {
    public class CollapseButtonPositionConverter : MarkupExtension, IMultiValueConverter {
        public override object ProvideValue(IServiceProvider serviceProvider) {
            return this;
        }
        /// <summary>
        /// Each value is unboxed directly, so the six values must arrive in this order and with
        /// these exact types. For example, coefficient 2, indent 10, button X 5 and zoom 2 give 20
        /// + 10, minus the alignment value of the zoomed width.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            double marginCoefficient = (double)values[0],
                indentSize = (double)values[1],
                expandButtonX = (double)values[2];
            var buttonAlignment = (DevExpress.Diagram.Core.Alignment)values[3];
            double width = (double)values[4],
                zoom = (double)values[5];
            double marginValue = marginCoefficient * indentSize;
            double alignmentValue = buttonAlignment.GetAlignmentValue(width * zoom);
            return marginValue + expandButtonX * zoom - alignmentValue;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
