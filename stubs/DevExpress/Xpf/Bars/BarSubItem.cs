// Stand-in for DevExpress.Xpf.Bars.BarSubItem (DevExpress.Xpf.Core.v18.2): a drop-down menu of a bar or ribbon holding item links.
using System.Windows.Markup;

namespace DevExpress.Xpf.Bars
{
    [ContentProperty("ItemLinks")]
    public class BarSubItem : BarItem
    {
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
    }
}
