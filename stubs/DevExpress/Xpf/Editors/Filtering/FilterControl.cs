// Stand-in for DevExpress.Xpf.Editors.Filtering (DevExpress.Xpf.Core.v18.2): a filter editor: the filter criteria as text.
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors.Filtering
{
    public class FilterControl : TextBox
    {
    }
}
