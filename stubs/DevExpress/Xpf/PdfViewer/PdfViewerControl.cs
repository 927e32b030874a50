// Stand-in for DevExpress.Xpf.PdfViewer (DevExpress.Xpf.PdfViewer.v18.2): keeps the PDF document source; it renders no pages.
using System.Windows.Controls;

namespace DevExpress.Xpf.PdfViewer
{
    public class PdfViewerControl : Control
    {
        public object DocumentSource { get; set; }

        public PdfThumbnailsViewerSettings ThumbnailsViewerSettings { get; set; }
    }
}
