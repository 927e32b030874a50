// Stand-in for DevExpress.XtraRichEdit (DevExpress.RichEdit.v18.2.Core): the unit of the document layout.
namespace DevExpress.XtraRichEdit
{
    public enum DocumentLayoutUnit
    {
        Document,
        Twip,
        Pixel
    }
}
