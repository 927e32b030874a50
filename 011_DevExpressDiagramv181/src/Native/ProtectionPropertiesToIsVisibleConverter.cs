/*
 * Combines protection flags into one visibility bool for a multi-binding. Every value but the last
 * is a nullable flag, and the flags are joined with And or Or. The last value is the read-only
 * state, whose negation replaces any flag that is null.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;
using DevExpress.Diagram.Core.Native;

namespace DevExpress.Xpf.Diagram.Native {
    public class ProtectionPropertiesToIsVisibleConverter : MarkupExtension, IMultiValueConverter {
        public PropertiesOperator Operator { get; set; }
        bool AggregateValues(bool operandA, bool operandB) {
            return Operator == PropertiesOperator.And
                ? operandA && operandB
                : operandA || operandB;
        }
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            // With no flag values, or a non-bool read-only state, the element stays visible.
            if(values.Length < 2 || !(values.Last() is bool)) return true;
            var isReadOnly = (bool)values.Last();
            // The seed is the identity for the chosen operator: true for And and false for Or. For
            // example, with Or, flags null and false, and read-only true, the null becomes false,
            // so false || false || false gives false.
            return values
                .Take(values.Length - 1)
                .Cast<bool?>()
                .Aggregate(!AggregateValues(true, false), (aggregate, protectionPropertyValue) => 
                                    AggregateValues(aggregate, protectionPropertyValue ?? !isReadOnly));
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
        public override object ProvideValue(IServiceProvider serviceProvider) {
            return this;
        }
    }
}
