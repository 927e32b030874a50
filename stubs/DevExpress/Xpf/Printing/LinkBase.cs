// Stand-in for DevExpress.Xpf.Printing (DevExpress.Xpf.Printing.v18.2): a link builds a document from a source and exports it; without a print engine the document has no pages and exports are not available.
using System;
using DevExpress.XtraPrinting;

namespace DevExpress.Xpf.Printing
{
    public abstract class LinkBase : IDisposable
    {
        public PrintingSystemBase PrintingSystem { get; } = new PrintingSystemBase();

        public void CreateDocument(bool buildPagesInBackground)
        {
            // This stub only clears the pages, whereas DevExpress builds the document from the
            // link's source.
            PrintingSystem.Pages.Clear();
        }

        /// <summary>
        /// Each export in this stub throws NotSupportedException instead of writing the file.
        /// </summary>
        public void ExportToCsv(string path) { throw NotAvailable("CSV"); }

        public void ExportToHtml(string path) { throw NotAvailable("HTML"); }

        public void ExportToMht(string path) { throw NotAvailable("MHT"); }

        public void ExportToPdf(string path) { throw NotAvailable("PDF"); }

        public void ExportToImage(string path) { throw NotAvailable("Bild"); }

        public void ExportToRtf(string path) { throw NotAvailable("RTF"); }

        public void ExportToText(string path) { throw NotAvailable("Text"); }

        public void ExportToXls(string path) { throw NotAvailable("XLS"); }

        public void ExportToXlsx(string path) { throw NotAvailable("XLSX"); }

        public void ExportToXps(string path, XpsExportOptions options) { throw NotAvailable("XPS"); }

        private static NotSupportedException NotAvailable(string format)
        {
            return new NotSupportedException("Der Export als " + format + " ist nicht verfügbar.");
        }

        public void Dispose()
        {
        }
    }
}
