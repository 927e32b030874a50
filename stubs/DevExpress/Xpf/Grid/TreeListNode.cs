// Stand-in for the DevExpress class DevExpress.Xpf.Grid.TreeListNode.
using System.Collections.ObjectModel;
using DevExpress.Xpf.Grid.TreeList;

namespace DevExpress.Xpf.Grid {
	public class TreeListNode {
		public TreeListNode(object content) {
			Content = content;
			// Adding to Nodes sets no ParentNode here, unlike DevExpress, so Level stays 0.
			Nodes = new ObservableCollection<TreeListNode>();
		}
		public object Content { get; private set; }
		public TreeListNode ParentNode { get; internal set; }
		public ObservableCollection<TreeListNode> Nodes { get; private set; }
		public bool IsExpanded { get; set; }
		public int Level { get { return ParentNode == null ? 0 : ParentNode.Level + 1; } }
	}
}
