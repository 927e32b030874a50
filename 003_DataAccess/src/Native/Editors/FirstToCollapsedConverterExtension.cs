/*
 * Exposes the filtering FirstToCollapsedConverter to XAML as a markup extension, creating a new
 * converter on each evaluation.
 */
using System;
using System.Windows.Markup;
using DevExpress.Xpf.Editors.Filtering;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class FirstToCollapsedConverterExtension : MarkupExtension {
        public override object ProvideValue(IServiceProvider serviceProvider) {
            return new FirstToCollapsedConverter();
        }
    }
}
