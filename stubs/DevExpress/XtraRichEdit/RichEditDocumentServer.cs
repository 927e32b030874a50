// Stand-in for DevExpress.XtraRichEdit (DevExpress.RichEdit.v18.2.Core): a document without a view; it loads and saves
// RTF and plain text as plain text (formatting is not kept) and does not render, so PDF and Word output are not available.
using System;
using System.IO;
using System.Text;
using DevExpress.Office;
using DevExpress.XtraRichEdit.API.Native;

namespace DevExpress.XtraRichEdit
{
    public class RichEditDocumentServer : IDisposable
    {
        public Document Document { get; private set; } = new Document();

        public string RtfText
        {
            get { return Document.RtfText; }
            set { Document.RtfText = value; }
        }

        public string Text
        {
            get { return Document.Text; }
        }

        public DocumentUnit Unit
        {
            get { return Document.Unit; }
            set { Document.Unit = value; }
        }

        /// <summary>
        /// raiseInvalidOperation is ignored.
        /// </summary>
        public void CreateNewDocument(bool raiseInvalidOperation)
        {
            CreateNewDocument();
        }

        public void CreateNewDocument()
        {
            Document = new Document { Unit = Document.Unit };
        }

        public void LoadDocument(string path, DocumentFormat format)
        {
            using (var stream = File.OpenRead(path))
                LoadDocument(stream, format);
        }

        public void LoadDocument(Stream stream, DocumentFormat format)
        {
            using (var reader = new StreamReader(stream, Encoding.UTF8, true, 1024, true))
            {
                var content = reader.ReadToEnd();
                // Formats other than Rtf and PlainText, such as OpenXml or Html, throw
                // NotSupportedException here, while DevExpress reads them.
                if (format == DocumentFormat.Rtf)
                    RtfText = content;
                else if (format == DocumentFormat.PlainText)
                {
                    CreateNewDocument();
                    Document.AppendText(content);
                }
                else
                    throw new NotSupportedException("Das Format " + format + " kann nicht gelesen werden.");
            }
        }

        public void SaveDocument(string path, DocumentFormat format)
        {
            using (var stream = File.Create(path))
                SaveDocument(stream, format);
        }

        public void SaveDocument(Stream stream, DocumentFormat format)
        {
            string content;
            if (format == DocumentFormat.Rtf)
                content = RtfText;
            else if (format == DocumentFormat.PlainText)
                content = Text;
            else
                throw new NotSupportedException("Das Format " + format + " kann nicht geschrieben werden.");
            var bytes = Encoding.UTF8.GetBytes(content);
            stream.Write(bytes, 0, bytes.Length);
        }

        public void ExportToPdf(Stream stream)
        {
            throw new NotSupportedException("Der Export als PDF ist nicht verfügbar.");
        }

        public void ExportToPdf(string path)
        {
            throw new NotSupportedException("Der Export als PDF ist nicht verfügbar.");
        }

        public void Dispose()
        {
        }
    }
}
