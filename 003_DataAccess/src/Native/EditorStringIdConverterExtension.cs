/*
 * Markup extension that gives XAML a new EditorStringIdConverter each time it is evaluated.
 */
using System;
using System.Windows.Markup;
using DevExpress.Xpf.Core;

namespace DevExpress.Xpf.DataAccess.Native {
    public class EditorStringIdConverterExtension : MarkupExtension {
        public override object ProvideValue(IServiceProvider serviceProvider) {
            return new EditorStringIdConverter();
        }
    }
}
