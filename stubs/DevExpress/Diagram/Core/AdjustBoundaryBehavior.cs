// Stand-in for the DevExpress enum DevExpress.Diagram.Core.AdjustBoundaryBehavior.
namespace DevExpress.Diagram.Core {
	public enum AdjustBoundaryBehavior {
		None
	}
}
