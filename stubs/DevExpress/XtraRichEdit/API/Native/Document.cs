// Stand-in for DevExpress.XtraRichEdit.API.Native (DevExpress.RichEdit.v18.2.Core): plain state, no rendering.
namespace DevExpress.XtraRichEdit.API.Native
{
    public class Document
    {
    }
}
