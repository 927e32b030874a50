// Stand-in for the DevExpress class DevExpress.Xpf.Diagram.Native.DiagramControlActions.
using System;
using System.Linq;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;

namespace DevExpress.Xpf.Diagram.Native {
	public static class DiagramControlActions {
		public static bool IsScaleAppliedForSelectedImages(DiagramControl diagram, double scale) {
			return IsValueAppliedForSelectedItems<DiagramImage>(diagram, x => x.SourceImageSize.Width > 0 && Math.Abs(x.ActualWidth / x.SourceImageSize.Width - scale) < 1e-10);
		}
		public static bool CanSetSelectedItemsParameter<T>(DiagramControl diagram, Func<T, bool> canSet) {
			return diagram.SelectedItems.OfType<T>().Any(canSet);
		}
		public static bool IsValueAppliedForSelectedItems<T>(DiagramControl diagram, Func<T, bool> isApplied) {
			var items = diagram.SelectedItems.OfType<T>().ToArray();
			return items.Length > 0 && items.All(isApplied);
		}
	}
}
