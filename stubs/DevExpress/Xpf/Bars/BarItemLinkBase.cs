// Stand-in for DevExpress.Xpf.Bars.BarItemLinkBase (DevExpress.Xpf.Core.v18.2): a place where a bar item is shown, found by the item's name.
using System.Windows;

namespace DevExpress.Xpf.Bars
{
    public class BarItemLinkBase : FrameworkContentElement
    {
        public string BarItemName { get; set; }
    }
}
