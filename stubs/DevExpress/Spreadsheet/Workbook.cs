// Stand-in for DevExpress.Spreadsheet (DevExpress.Spreadsheet.v18.2.Core): a workbook kept as the bytes of its file.
using System.IO;
using DevExpress.Office;

namespace DevExpress.Spreadsheet
{
    public class Workbook
    {
        private byte[] content = new byte[0];

        public DocumentUnit Unit { get; set; }

        public void LoadDocument(byte[] data, DocumentFormat format)
        {
            content = (byte[])data.Clone();
        }

        public void SaveDocument(Stream stream, DocumentFormat format)
        {
            stream.Write(content, 0, content.Length);
        }
    }
}
