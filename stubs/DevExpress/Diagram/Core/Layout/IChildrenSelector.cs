// Stand-in for the DevExpress interface DevExpress.Diagram.Core.Layout.IChildrenSelector.
using System.Collections;

namespace DevExpress.Diagram.Core.Layout {
	public interface IChildrenSelector {
		IEnumerable GetChildren(object parent);
	}
}
