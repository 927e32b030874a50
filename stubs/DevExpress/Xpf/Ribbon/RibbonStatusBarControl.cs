// Stand-in for DevExpress.Xpf.Ribbon.RibbonStatusBarControl (DevExpress.Xpf.Ribbon.v18.2): the status bar under a ribbon view with its item links.
using System.Windows.Controls;
using DevExpress.Xpf.Bars;

namespace DevExpress.Xpf.Ribbon
{
    public class RibbonStatusBarControl : Control
    {
        public BarItemLinkCollection LeftItemLinks { get; } = new BarItemLinkCollection();

        public BarItemLinkCollection RightItemLinks { get; } = new BarItemLinkCollection();
    }
}
