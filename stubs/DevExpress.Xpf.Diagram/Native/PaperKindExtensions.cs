// Stand-in for the DevExpress class DevExpress.Xpf.Diagram.Native.PaperKindExtensions.
using System.Drawing.Printing;
using System.Printing;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Xpf.Utils.Themes;

namespace DevExpress.Xpf.Diagram.Native {
	public static class PaperKindExtensions {
		public static PageMediaSizeName ToPageMediaSizeName(this PaperKind paperKind) {
			switch(paperKind) {
				case PaperKind.A3:
					return PageMediaSizeName.ISOA3;
				case PaperKind.A4:
					return PageMediaSizeName.ISOA4;
				case PaperKind.A5:
					return PageMediaSizeName.ISOA5;
				case PaperKind.Legal:
					return PageMediaSizeName.NorthAmericaLegal;
				default:
					return PageMediaSizeName.NorthAmericaLetter;
			}
		}
	}
}
