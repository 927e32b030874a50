// Stand-in for the DevExpress enum DevExpress.Diagram.Core.DiagramLayoutKind.
namespace DevExpress.Diagram.Core {
	public enum DiagramLayoutKind {
		None,
		ReportingChart
	}
}
