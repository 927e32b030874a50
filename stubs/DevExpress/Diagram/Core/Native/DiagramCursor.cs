// Stand-in for the DevExpress enum DevExpress.Diagram.Core.Native.DiagramCursor.
namespace DevExpress.Diagram.Core.Native {
	public enum DiagramCursor {
		Default,
		Hand,
		Move
	}
}
