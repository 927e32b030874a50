// Stand-in for DevExpress.Xpf.RichEdit.UI.PaperKindBarListItem (DevExpress.Xpf.RichEdit.v18.2): the list of paper sizes in the page layout ribbon.
using DevExpress.Xpf.Bars;

namespace DevExpress.Xpf.RichEdit.UI
{
    public class PaperKindBarListItem : BarListItem
    {
    }
}
