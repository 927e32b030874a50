// Stand-in for DevExpress.Xpf.Ribbon.RibbonControl (DevExpress.Xpf.Ribbon.v18.2): keeps the page categories and the selected page; draws no tabs.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Controls;
using System.Windows.Markup;

namespace DevExpress.Xpf.Ribbon
{
    [ContentProperty("Categories")]
    public class RibbonControl : Control
    {
        public RibbonControl()
        {
            Categories.CollectionChanged += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                    foreach (RibbonPageCategoryBase category in e.NewItems)
                        category.Ribbon = this;
            };
        }

        public ObservableCollection<RibbonPageCategoryBase> Categories { get; } = new ObservableCollection<RibbonPageCategoryBase>();

        public RibbonPage SelectedPage { get; set; }

        public ObservableCollection<RibbonPageCategoryBase> SelfCategories { get; } = new ObservableCollection<RibbonPageCategoryBase>();
    }
}
