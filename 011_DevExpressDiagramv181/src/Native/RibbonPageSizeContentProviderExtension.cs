/*
 * XAML markup extension that yields a PageSizeInfo for the PaperKind set in markup, with the size
 * looked up in PaperSizeCalculator.SelectedPaperSizeTable.
 */
using System;
using System.Drawing.Printing;
using System.Windows.Markup;
using DevExpress.Diagram.Core.Native;

namespace DevExpress.Xpf.Diagram.Native {
    public class RibbonPageSizeContentProviderExtension : MarkupExtension {
        public PaperKind PaperKind { get; set; }
        static RibbonPageSizeContentProviderExtension() {
        }
        public override object ProvideValue(IServiceProvider serviceProvider) {
            return new PageSizeInfo(PaperKind, PaperSizeCalculator.SelectedPaperSizeTable[PaperKind]);
        }
    }
}
