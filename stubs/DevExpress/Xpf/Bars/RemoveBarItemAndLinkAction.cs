// Stand-in for the DevExpress class DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction.
using System.Windows;
using DevExpress.Mvvm.Native;

namespace DevExpress.Xpf.Bars {
	public class RemoveBarItemAndLinkAction : FrameworkContentElement, IControllerAction {
		public string ItemName { get; set; }
		public void Execute(DependencyObject context) {
			var item = (context as FrameworkElement)?.FindName(ItemName) as BarItem;
			// This stub only hides the named item, whereas DevExpress removes the item and all its
			// links.
			if(item != null)
				item.IsVisible = false;
		}
	}
}
