// Stand-in for DevExpress.XtraRichEdit.API.Native.StreamDocumentImageSource (DevExpress.RichEdit.v18.2.Core): a picture read from a stream.
using System.IO;

namespace DevExpress.XtraRichEdit.API.Native
{
    public class StreamDocumentImageSource : DocumentImageSource
    {
        public StreamDocumentImageSource(Stream stream)
        {
            Stream = stream;
        }

        public Stream Stream { get; }
    }
}
