// Stand-in for DevExpress.XtraEditors (DevExpress.XtraEditors.v18.2): a check box editor.
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class CheckEdit : CheckBox
    {
    }
}
