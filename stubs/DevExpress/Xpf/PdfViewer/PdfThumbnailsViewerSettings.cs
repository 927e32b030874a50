// Stand-in for DevExpress.Xpf.PdfViewer (DevExpress.Xpf.PdfViewer.v18.2): the settings of the page thumbnails.
namespace DevExpress.Xpf.PdfViewer
{
    public class PdfThumbnailsViewerSettings
    {
        public bool HideThumbnailsViewer { get; set; }
    }
}
