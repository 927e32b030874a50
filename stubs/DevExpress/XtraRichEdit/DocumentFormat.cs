// Stand-in for DevExpress.XtraRichEdit (DevExpress.RichEdit.v18.2.Core): the file formats of a rich text document.
namespace DevExpress.XtraRichEdit
{
    public enum DocumentFormat
    {
        Undefined,
        PlainText,
        Rtf,
        Html,
        OpenXml,
        Doc
    }
}
