// Stand-in for the DevExpress class DevExpress.Xpf.Diagram.Themes.PrintPreviewControlThemeKeysExtension.
using System.Printing;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Xpf.Utils.Themes;

namespace DevExpress.Xpf.Diagram.Themes {
	public class PrintPreviewControlThemeKeysExtension : ThemeKeyExtensionBase<PrintPreviewControlThemeKeys> {
	}
}
