// Stand-in for the DevExpress class DevExpress.Xpf.Ribbon.RibbonPage.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Ribbon {
	public class RibbonPage : FrameworkContentElement {
		public RibbonPage() {
			Groups = new ObservableCollection<RibbonPageGroup>();
			Groups.CollectionChanged += (s, e) => {
				if(e.NewItems != null)
					foreach(RibbonPageGroup group in e.NewItems)
						group.Page = this;
			};
		}
		public object Caption { get; set; }
		public bool IsVisible { get; set; } = true;
		public bool ActualIsVisible { get { return IsVisible; } }
		public bool IsSelected { get; set; }
		public ObservableCollection<RibbonPageGroup> Groups { get; private set; }
	}

	public class RibbonPageGroup : FrameworkContentElement, DevExpress.Xpf.Bars.IControllerAction {
		public RibbonPageGroup() {
			Items = new ObservableCollection<DevExpress.Xpf.Bars.BarItem>();
		}
		public object Caption { get; set; }
		public RibbonPage Page { get; internal set; }
		public ObservableCollection<DevExpress.Xpf.Bars.BarItem> Items { get; private set; }
		void DevExpress.Xpf.Bars.IControllerAction.Execute(DependencyObject context) {
			var page = (context as FrameworkElement)?.FindName(DevExpress.Xpf.Bars.CollectionAction.GetContainerName(this)) as RibbonPage;
			if(page != null)
				page.Groups.Add(this);
		}
	}
}
