// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.PaperKindHelper.
using System.Drawing.Printing;

namespace DevExpress.Diagram.Core.Native {
	public static class PaperKindHelper {
		public static string GetPaperKindString(PaperKind paperKind) {
			return paperKind.ToString();
		}
	}
}
