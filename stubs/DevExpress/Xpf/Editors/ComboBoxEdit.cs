// Stand-in for DevExpress.Xpf.Editors (DevExpress.Xpf.Core.v18.2): plain state, no rendering.
namespace DevExpress.Xpf.Editors
{
    public class ComboBoxEdit : System.Windows.Controls.Control
    {
    }
}
