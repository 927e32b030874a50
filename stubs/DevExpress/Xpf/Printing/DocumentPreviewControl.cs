// Stand-in for DevExpress.Xpf.Printing (DevExpress.Xpf.Printing.v18.2): shows a report's document; it keeps the document source and draws no pages.
using System.Windows.Controls;

namespace DevExpress.Xpf.Printing
{
    public class DocumentPreviewControl : Control
    {
        public object DocumentSource { get; set; }

        public bool HighlightEditingFields { get; set; }
    }
}
