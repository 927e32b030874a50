// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.ItemCollectionController.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Diagram.Core.Native {
	public class ItemCollectionController<T> where T : class, IDiagramItem {
		readonly IDiagramItem owner;
		readonly IList<T> collection;
		IItemsHost host;
		public ItemCollectionController(IDiagramItem owner, IList<T> collection) {
			this.owner = owner;
			this.collection = collection;
		}
		public void SetHost(IItemsHost host) {
			this.host = host;
			if(host != null)
				foreach(var item in collection)
					host.Add(item);
		}
		public void InsertItem(int index, T item, Action baseInsert) {
			baseInsert();
			item.ParentItem = owner;
			host?.Insert(index, item);
		}
		public void MoveItem(int oldIndex, int newIndex, Action baseMove) {
			baseMove();
		}
		public void SetItem(int index, T item, Action baseSet) {
			host?.Remove(collection[index]);
			collection[index].ParentItem = null;
			baseSet();
			item.ParentItem = owner;
			host?.Insert(index, item);
		}
		public void RemoveItem(int index, Action baseRemove) {
			var item = collection[index];
			baseRemove();
			item.ParentItem = null;
			host?.Remove(item);
		}
		public void ClearItems(Action baseClear) {
			var items = collection.ToArray();
			baseClear();
			foreach(var item in items)
				item.ParentItem = null;
			if(host != null)
				foreach(var item in items)
					host.Remove(item);
		}
	}
}
