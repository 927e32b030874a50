/*
 * Markup extension that supplies a two-item Boolean items source, ordered by FirstValue.
 */
using System;
using System.ComponentModel;
using System.Windows.Markup;
namespace DevExpress.Xpf.DataAccess.Native {
    public class BooleanItemsSourceExtension :MarkupExtension {
        [DefaultValue(true)]
        public bool FirstValue { get; set; }
        public override object ProvideValue(IServiceProvider serviceProvider) {
            // A true FirstValue yields [true, false], and a false one yields [false, true].
            return FirstValue ? new[] { true, false } : new[] { false, true };
        }
    }
}
