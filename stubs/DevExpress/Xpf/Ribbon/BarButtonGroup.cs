// Stand-in for DevExpress.Xpf.Ribbon.BarButtonGroup (DevExpress.Xpf.Ribbon.v18.2): a row of item links shown as one group in a ribbon.
using System.Windows.Markup;
using DevExpress.Xpf.Bars;

namespace DevExpress.Xpf.Ribbon
{
    [ContentProperty("ItemLinks")]
    public class BarButtonGroup : BarItem
    {
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
    }
}
