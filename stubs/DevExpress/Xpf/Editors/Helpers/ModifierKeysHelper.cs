// Stand-in for the DevExpress class DevExpress.Xpf.Editors.Helpers.ModifierKeysHelper.
using System.Windows.Input;
using DevExpress.Xpf.Bars;

namespace DevExpress.Xpf.Editors.Helpers {
	public static class ModifierKeysHelper {
		public static ModifierKeys GetKeyboardModifiers() {
			return Keyboard.Modifiers;
		}
	}
}
