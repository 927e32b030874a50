/*
 * Pairs a System.Drawing.Printing paper kind with its size info and a display name computed once
 * in the constructor.
 */
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Utils;
using System.Drawing.Printing;
namespace DevExpress.Xpf.Diagram {
	public class PageSizeInfo : ImmutableObject {
		public PageSizeInfo(PaperKind paperKind, PaperSizeInfo paperSizeInfo) {
			PaperSizeInfo = paperSizeInfo;
			PaperKind = paperKind;
			Name = GetName(paperKind);
		}
		public PaperSizeInfo PaperSizeInfo { get; private set; }
		public PaperKind PaperKind { get; private set; }
		public string Name { get; private set; }
		/// <summary>
		/// The name is the paper kind string followed by the text GetForcedKindsPrefix returns for
		/// the " {0}" format; ToString returns this name.
		/// </summary>
		static string GetName(PaperKind paperKind) {
			return PaperKindHelper.GetPaperKindString(paperKind) + PaperSizeCalculator.GetForcedKindsPrefix(paperKind, " {0}");
		}
		public override string ToString() {
			return Name;
		}
	}
}
