// Stand-in for DevExpress.Xpf.Ribbon.RibbonPage (DevExpress.Xpf.Ribbon.v18.2): a tab of a ribbon with its groups; knows its category and ribbon.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Markup;

namespace DevExpress.Xpf.Ribbon
{
    [ContentProperty("Groups")]
    public class RibbonPage : FrameworkContentElement
    {
        public RibbonPage()
        {
            Groups.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                    foreach (RibbonPageGroup group in e.NewItems)
                        group.Page = this;
            };
        }

        public object Caption { get; set; }

        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// Here this mirrors IsVisible alone; DevExpress also weighs the page category.
        /// </summary>
        public bool ActualIsVisible
        {
            get { return IsVisible; }
        }

        public bool IsSelected { get; set; }

        public ObservableCollection<RibbonPageGroup> Groups { get; } = new ObservableCollection<RibbonPageGroup>();

        public RibbonPageCategoryBase PageCategory { get; internal set; }

        public RibbonControl Ribbon
        {
            get { return PageCategory?.Ribbon; }
        }
    }
}
