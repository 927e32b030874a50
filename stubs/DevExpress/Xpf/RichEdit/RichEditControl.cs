// Stand-in for DevExpress.Xpf.RichEdit (DevExpress.Xpf.RichEdit.v18.2): a rich text editor holding a plain-text document
// (see RichEditDocumentServer); it shows no document surface.
using System.Windows;
using System.Windows.Controls;
using DevExpress.Office;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;

namespace DevExpress.Xpf.RichEdit
{
    public class RichEditControl : Control
    {
        private readonly RichEditDocumentServer server = new RichEditDocumentServer();

        public Document Document
        {
            get { return server.Document; }
        }

        public string RtfText
        {
            get { return server.RtfText; }
            set
            {
                server.RtfText = value;
                Modified = false;
            }
        }

        public DocumentUnit Unit
        {
            get { return server.Unit; }
            set { server.Unit = value; }
        }

        public DocumentLayoutUnit LayoutUnit { get; set; }

        public bool Modified { get; set; }

        public DevExpress.Xpf.SpellChecker.SpellChecker SpellChecker { get; set; }

        public RichEditControlOptions Options { get; } = new RichEditControlOptions();

        public object BarManager { get; set; }

        public object Ribbon { get; set; }

        public bool IsFloatingObjectSelected
        {
            get { return false; }
        }

        public bool IsSelectionInTable()
        {
            return false;
        }

        public void CreateNewDocument()
        {
            server.CreateNewDocument();
        }

        public void LoadDocument(string path, DocumentFormat format)
        {
            server.LoadDocument(path, format);
        }

        public void Dispose()
        {
        }
    }
}
