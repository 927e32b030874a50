// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.DebugAssertHelper.
namespace DevExpress.Diagram.Core.Native {
	public static class DebugAssertHelper {
		public static bool MustBeTrue(bool value) {
			return value;
		}
	}
}
