// Stand-in for DevExpress.XtraPrinting (DevExpress.Printing.v18.2.Core): options of a PDF export.
namespace DevExpress.XtraPrinting
{
    public class PdfExportOptions
    {
        public PdfDocumentOptions DocumentOptions { get; } = new PdfDocumentOptions();
    }

    public class PdfDocumentOptions
    {
        public string Author { get; set; }

        public string Title { get; set; }

        public string Subject { get; set; }

        public string Keywords { get; set; }

        public string Application { get; set; }

        public string Producer { get; set; }
    }
}
