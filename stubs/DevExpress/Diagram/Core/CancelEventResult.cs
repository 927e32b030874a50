// Stand-in for the DevExpress enum DevExpress.Diagram.Core.CancelEventResult.
namespace DevExpress.Diagram.Core {
	public enum CancelEventResult {
		Continue,
		Cancel
	}
}
