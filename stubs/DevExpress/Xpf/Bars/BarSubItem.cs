// Stand-in for the DevExpress class DevExpress.Xpf.Bars.BarSubItem.
using System;
using System.Collections.ObjectModel;

namespace DevExpress.Xpf.Bars {
	public class BarSubItem : BarItem {
		public BarSubItem() {
			Items = new ObservableCollection<BarItem>();
		}
		public ObservableCollection<BarItem> Items { get; private set; }
		public event EventHandler Popup;
	}
}
