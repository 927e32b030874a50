// Stand-in for the DevExpress class DevExpress.Xpf.Grid.TreeListView.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using DevExpress.Xpf.Grid.TreeList;

namespace DevExpress.Xpf.Grid {
	public class TreeListView : GridViewBase {
		public TreeListView() {
			Nodes = new ObservableCollection<TreeListNode>();
		}
		public ObservableCollection<TreeListNode> Nodes { get; private set; }
		public TreeListControl DataControl { get; set; }
		public Control ActiveEditor { get; private set; }
		public event EventHandler<TreeListNodeChangedEventArgs> NodeChanged;
		public event TreeListEditorEventHandler ShownEditor;
		public void ExpandAllNodes() {
			foreach(var node in Nodes.SelectMany(Flatten))
				node.IsExpanded = true;
		}
		static IEnumerable<TreeListNode> Flatten(TreeListNode node) {
			return new[] { node }.Concat(node.Nodes.SelectMany(Flatten));
		}
		/// <summary>
		/// Shows no editor and reports the first node, unlike DevExpress, which edits the focused
		/// cell.
		/// </summary>
		public void ShowEditor() {
			ActiveEditor = new TextBox();
			ShownEditor?.Invoke(this, new TreeListEditorEventArgs(Nodes.FirstOrDefault()));
		}
		public void ScrollIntoView(int rowHandle) {
			ScrolledRowHandle = rowHandle;
		}
		public int ScrolledRowHandle { get; private set; }
	}
}
