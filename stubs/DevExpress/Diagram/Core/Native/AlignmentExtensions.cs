// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.AlignmentExtensions.
namespace DevExpress.Diagram.Core.Native {
	public static class AlignmentExtensions {
		public static double GetAlignmentValue(this Alignment alignment, double size) {
			return alignment == Alignment.Near ? 0 : alignment == Alignment.Center ? size / 2 : size;
		}
	}
}
