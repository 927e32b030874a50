/*
 * Markup extension that gives XAML a new EnumToItemsSourceConverter each time it is evaluated.
 */
using System;
using System.Windows.Markup;

namespace DevExpress.Xpf.DataAccess.Native {
    public class EnumToItemsSourceConverterExtension : MarkupExtension {
        public override object ProvideValue(IServiceProvider serviceProvider) {
            return new EnumToItemsSourceConverter();
        }
    }
}
