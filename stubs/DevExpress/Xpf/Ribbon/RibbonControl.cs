// Stand-in for the DevExpress class DevExpress.Xpf.Ribbon.RibbonControl.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Ribbon {
	public class RibbonControl : Control {
		public RibbonControl() {
			SelfCategories = new ObservableCollection<RibbonPageCategoryBase>();
		}
		public ObservableCollection<RibbonPageCategoryBase> SelfCategories { get; private set; }
	}

	public class RibbonPageCategoryBase : FrameworkContentElement {
		public RibbonPageCategoryBase() {
			Pages = new ObservableCollection<RibbonPage>();
		}
		public ObservableCollection<RibbonPage> Pages { get; private set; }
	}
}
