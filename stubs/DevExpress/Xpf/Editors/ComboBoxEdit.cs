// Stand-in for DevExpress.Xpf.Editors (DevExpress.Xpf.Core.v18.2): a combo box editor that keeps its items.
using System.Collections;

namespace DevExpress.Xpf.Editors
{
    public class ComboBoxEdit : PopupBaseEdit
    {
        public IEnumerable ItemsSource { get; set; }

        public string DisplayMember { get; set; }
    }
}
