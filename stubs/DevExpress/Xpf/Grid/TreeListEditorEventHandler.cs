// Stand-in for the DevExpress delegate DevExpress.Xpf.Grid.TreeListEditorEventHandler.
using System.Windows;
using DevExpress.Xpf.Grid.TreeList;

namespace DevExpress.Xpf.Grid {
	public delegate void TreeListEditorEventHandler(object sender, TreeListEditorEventArgs e);

	public class TreeListEditorEventArgs : RoutedEventArgs {
		public TreeListEditorEventArgs(TreeListNode node) {
			Node = node;
		}
		public TreeListNode Node { get; private set; }
	}
}
