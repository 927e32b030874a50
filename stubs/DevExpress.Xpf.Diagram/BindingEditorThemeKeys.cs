// Stand-in for the DevExpress enum DevExpress.Xpf.Diagram.BindingEditorThemeKeys.
using System.Printing;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Xpf.Utils.Themes;

namespace DevExpress.Xpf.Diagram {
	public enum BindingEditorThemeKeys {
		DialogServiceTemplate
	}

	public class BindingEditorThemeKeysExtension : ThemeKeyExtensionBase<BindingEditorThemeKeys> {
	}
}
