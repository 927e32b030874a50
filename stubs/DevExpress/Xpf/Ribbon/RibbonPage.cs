// Stand-in for the DevExpress class DevExpress.Xpf.Ribbon.RibbonPage.
using System.Collections.ObjectModel;
using System.Windows;

namespace DevExpress.Xpf.Ribbon {
	public class RibbonPage : FrameworkContentElement {
		public RibbonPage() {
			Groups = new ObservableCollection<RibbonPageGroup>();
		}
		public object Caption { get; set; }
		public bool IsVisible { get; set; } = true;
		public bool ActualIsVisible { get { return IsVisible; } }
		public bool IsSelected { get; set; }
		public ObservableCollection<RibbonPageGroup> Groups { get; private set; }
	}

	public class RibbonPageGroup : FrameworkContentElement {
		public object Caption { get; set; }
	}
}
