// Stand-in for DevExpress.XtraPrinting (DevExpress.Printing.v18.2.Core): the document properties of a PDF export.
namespace DevExpress.XtraPrinting
{
    public class PdfDocumentOptions
    {
        public string Author { get; set; }

        public string Title { get; set; }

        public string Application { get; set; }
    }
}
