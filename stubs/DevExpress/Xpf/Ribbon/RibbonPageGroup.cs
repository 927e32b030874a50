// Stand-in for DevExpress.Xpf.Ribbon.RibbonPageGroup (DevExpress.Xpf.Ribbon.v18.2): a captioned group of items and item links on a ribbon page.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Markup;
using DevExpress.Xpf.Bars;

namespace DevExpress.Xpf.Ribbon
{
    [ContentProperty("ItemLinks")]
    public class RibbonPageGroup : FrameworkContentElement, IControllerAction
    {
        public object Caption { get; set; }

        public RibbonPage Page { get; internal set; }

        public ObservableCollection<BarItem> Items { get; } = new ObservableCollection<BarItem>();

        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();

        void IControllerAction.Execute(DependencyObject context)
        {
            var page = (context as FrameworkElement)?.FindName(CollectionAction.GetContainerName(this)) as RibbonPage;
            if (page != null)
                page.Groups.Add(this);
        }
    }
}
