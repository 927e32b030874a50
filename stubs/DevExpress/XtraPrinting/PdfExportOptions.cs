// Stand-in for DevExpress.XtraPrinting (DevExpress.Printing.v18.2.Core): options of a PDF export.
namespace DevExpress.XtraPrinting
{
    public class PdfExportOptions
    {
        public PdfDocumentOptions DocumentOptions { get; } = new PdfDocumentOptions();
    }
}
