// Stand-in for the DevExpress class DevExpress.Xpf.Diagram.Themes.DiagramControlThemeKeysExtension.
using System.Printing;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Xpf.Utils.Themes;

namespace DevExpress.Xpf.Diagram.Themes {
	public class DiagramControlThemeKeysExtension : ThemeKeyExtensionBase<DiagramControlThemeKeys> {
	}
}
