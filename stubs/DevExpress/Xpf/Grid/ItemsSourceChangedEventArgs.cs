// Stand-in for the DevExpress class DevExpress.Xpf.Grid.ItemsSourceChangedEventArgs.
using System;
using DevExpress.Xpf.Grid.TreeList;

namespace DevExpress.Xpf.Grid {
	public class ItemsSourceChangedEventArgs : EventArgs {
		public ItemsSourceChangedEventArgs(object oldItemsSource, object newItemsSource) {
			OldItemsSource = oldItemsSource;
			NewItemsSource = newItemsSource;
		}
		public object OldItemsSource { get; private set; }
		public object NewItemsSource { get; private set; }
	}
}
