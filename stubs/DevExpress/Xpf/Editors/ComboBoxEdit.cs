// Stand-in for DevExpress.Xpf.Editors (DevExpress.Xpf.Core.v18.2): a combo box editor.
namespace DevExpress.Xpf.Editors
{
    public class ComboBoxEdit : PopupBaseEdit
    {
    }
}
