// Stand-in for DevExpress.Xpf.Bars.BarSubItem (DevExpress.Xpf.Core.v18.2): a drop-down menu of a bar or ribbon holding items and item links.
using System;
using System.Collections.ObjectModel;
using System.Windows.Markup;

namespace DevExpress.Xpf.Bars
{
    [ContentProperty("ItemLinks")]
    public class BarSubItem : BarItem
    {
        public ObservableCollection<BarItem> Items { get; } = new ObservableCollection<BarItem>();

        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();

        public event EventHandler Popup;
    }
}
