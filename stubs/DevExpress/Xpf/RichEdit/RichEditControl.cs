// Stand-in for DevExpress.Xpf.RichEdit (DevExpress.Xpf.RichEdit.v18.2): plain state, no rendering.
namespace DevExpress.Xpf.RichEdit
{
    public class RichEditControl : System.Windows.Controls.Control
    {
    }
}
