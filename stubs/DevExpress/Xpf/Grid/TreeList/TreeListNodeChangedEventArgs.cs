// Stand-in for the DevExpress class DevExpress.Xpf.Grid.TreeList.TreeListNodeChangedEventArgs.
using System;
using DevExpress.Xpf.Grid.TreeList;

namespace DevExpress.Xpf.Grid.TreeList {
	public class TreeListNodeChangedEventArgs : EventArgs {
		public TreeListNodeChangedEventArgs(TreeListNode node, DevExpress.Data.TreeList.NodeChangeType changeType) {
			Node = node;
			ChangeType = changeType;
		}
		public TreeListNode Node { get; private set; }
		public DevExpress.Data.TreeList.NodeChangeType ChangeType { get; private set; }
	}
}
