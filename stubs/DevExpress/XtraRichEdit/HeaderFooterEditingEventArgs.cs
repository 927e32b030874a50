// Stand-in for DevExpress.XtraRichEdit (DevExpress.RichEdit.v18.2.Core): plain state, no rendering.
namespace DevExpress.XtraRichEdit
{
    public class HeaderFooterEditingEventArgs : System.EventArgs
    {
    }
}
