// Stand-in for DevExpress.Xpf.Ribbon.RibbonPageGroup (DevExpress.Xpf.Ribbon.v18.2): a captioned group of item links on a ribbon page.
using System.Windows;
using System.Windows.Markup;
using DevExpress.Xpf.Bars;

namespace DevExpress.Xpf.Ribbon
{
    [ContentProperty("ItemLinks")]
    public class RibbonPageGroup : FrameworkContentElement
    {
        public string Caption { get; set; }

        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
    }
}
