// Stand-in for the DevExpress enum DevExpress.Data.TreeList.NodeChangeType.
using DevExpress.Xpf.Grid.TreeList;

namespace DevExpress.Data.TreeList {
	public enum NodeChangeType {
		Add,
		Remove,
		Expand,
		Collapse
	}
}
