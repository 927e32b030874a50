// Stand-in for DevExpress.Xpf.Printing (DevExpress.Xpf.Printing.v18.2): shows a report's document; it keeps the document source and draws no pages.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Printing
{
    public class DocumentPreviewControl : Control
    {
        public static readonly DependencyProperty DocumentSourceProperty =
            DependencyProperty.Register("DocumentSource", typeof(object), typeof(DocumentPreviewControl));

        public object DocumentSource
        {
            get { return GetValue(DocumentSourceProperty); }
            set { SetValue(DocumentSourceProperty, value); }
        }

        public bool HighlightEditingFields { get; set; }
    }
}
