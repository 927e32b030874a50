// Stand-in for the DevExpress class DevExpress.Xpf.Diagram.Native.PrintPreviewHelper.
using System;
using System.Drawing.Printing;
using System.Printing;
using System.Windows;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Xpf.Utils.Themes;

namespace DevExpress.Xpf.Diagram.Native {
	public static class PrintPreviewHelper {
		public static PageSettings GetPageSettingForDialog(Size pageSize, ThicknessInfo pageMargin) {
			var settings = new PageSettings();
			settings.PaperSize = new PaperSize("Custom", (int)Math.Round(pageSize.Width), (int)Math.Round(pageSize.Height));
			settings.Margins = new Margins((int)pageMargin.Left, (int)pageMargin.Right, (int)pageMargin.Top, (int)pageMargin.Bottom);
			return settings;
		}
		public static void SetParametersFromDialog(PageSettings settings, out Size pageSize, out ThicknessInfo pageMargin) {
			var size = settings.Landscape ? new Size(settings.PaperSize.Height, settings.PaperSize.Width) : new Size(settings.PaperSize.Width, settings.PaperSize.Height);
			pageSize = size;
			pageMargin = new ThicknessInfo(settings.Margins.Left, settings.Margins.Top, settings.Margins.Right, settings.Margins.Bottom);
		}
		public static void CoercePageParametersIfNeeded(DiagramControl diagram, out Size pageSize, out ThicknessInfo pageMargin) {
			pageSize = diagram.PageSize;
			pageMargin = diagram.PageMargin.ToCoreThickness();
		}
		public static void TryClosePreview(DiagramControl diagram, Size pageSize, ThicknessInfo pageMargin, bool isPageSettingsUpdatedByUser, Action cancelClosing, Action close) {
			if(diagram != null && isPageSettingsUpdatedByUser) {
				diagram.PageSize = pageSize;
				diagram.PageMargin = pageMargin.ToPlatformThickness();
			}
			close();
		}
	}
}
