// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.DiagramItemController.
namespace DevExpress.Diagram.Core.Native {
	public class DiagramItemController {
		public const string ChildrenProperty = "Items";
		public DiagramItemController(IDiagramItem item) {
			Item = item;
		}
		public IDiagramItem Item { get; private set; }
		public IDiagramItem ParentItem { get { return Item.ParentItem; } }
	}
}
