// Stand-in for the DevExpress class DevExpress.Xpf.Grid.TreeListControl.
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpf.Grid.TreeList;

namespace DevExpress.Xpf.Grid {
	public class TreeListControl : GridControl {
		readonly List<int> selectedRowHandles = new List<int>();
		public GridColumn CurrentColumn { get; set; }
		public new TreeListView View { get { return base.View as TreeListView; } set { base.View = value; } }
		public event EventHandler<ItemsSourceChangedEventArgs> ItemsSourceChanged;
		public event EventHandler<TreeListSelectionChangedEventArgs> SelectionChanged;
		/// <summary>
		/// Always empty here, as nothing fills the list, unlike DevExpress.
		/// </summary>
		public int[] GetSelectedRowHandles() {
			return selectedRowHandles.ToArray();
		}
	}

	public class TreeListSelectionChangedEventArgs : EventArgs {
	}
}
