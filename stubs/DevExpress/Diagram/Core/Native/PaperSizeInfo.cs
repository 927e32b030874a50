// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.PaperSizeInfo.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Drawing.Printing;

namespace DevExpress.Diagram.Core.Native {
	public class PaperSizeInfo {
		public PaperSizeInfo(Size size) {
			Size = size;
		}
		public Size Size { get; private set; }
	}

	public static class PaperSizeCalculator {
		public static readonly Dictionary<PaperKind, PaperSizeInfo> SelectedPaperSizeTable = new Dictionary<PaperKind, PaperSizeInfo> {
			{ PaperKind.Letter, new PaperSizeInfo(new Size(850, 1100)) },
			{ PaperKind.Legal, new PaperSizeInfo(new Size(850, 1400)) },
			{ PaperKind.A3, new PaperSizeInfo(new Size(1169, 1654)) },
			{ PaperKind.A4, new PaperSizeInfo(new Size(827, 1169)) },
			{ PaperKind.A5, new PaperSizeInfo(new Size(583, 827)) }
		};
		public static PaperKind? CalculatePaperKind(Size size) {
			foreach(var pair in SelectedPaperSizeTable)
				if(Math.Abs(pair.Value.Size.Width - size.Width) < 1 && Math.Abs(pair.Value.Size.Height - size.Height) < 1)
					return pair.Key;
			return null;
		}
		public static string GetForcedKindsPrefix(PaperKind paperKind, string format) {
			return string.Empty;
		}
	}
}
