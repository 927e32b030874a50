// Stand-in for DevExpress.XtraRichEdit (DevExpress.RichEdit.v18.2.Core): whether comments are shown.
namespace DevExpress.XtraRichEdit
{
    public enum RichEditCommentVisibility
    {
        Auto,
        Visible,
        Hidden
    }
}
