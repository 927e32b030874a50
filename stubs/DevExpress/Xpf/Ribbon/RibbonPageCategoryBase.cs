// Stand-in for DevExpress.Xpf.Ribbon.RibbonPageCategoryBase (DevExpress.Xpf.Ribbon.v18.2): a set of ribbon pages that is shown or hidden together.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Markup;

namespace DevExpress.Xpf.Ribbon
{
    [ContentProperty("Pages")]
    public class RibbonPageCategoryBase : FrameworkContentElement
    {
        public RibbonPageCategoryBase()
        {
            Pages.CollectionChanged += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                    foreach (RibbonPage page in e.NewItems)
                        page.PageCategory = this;
            };
        }

        public string Caption { get; set; }

        public bool IsVisible { get; set; } = true;

        public ObservableCollection<RibbonPage> Pages { get; } = new ObservableCollection<RibbonPage>();

        public RibbonControl Ribbon { get; internal set; }
    }
}
