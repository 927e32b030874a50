/*
 * Supplies theme resource keys typed by FilterStringEditorTemplateKeys for use in XAML markup.
 */
using DevExpress.Xpf.Utils.Themes;

namespace DevExpress.Xpf.DataAccess.Native.Editors
{
    public class FilterStringEditorThemeKeysExtension : ThemeKeyExtensionBase<FilterStringEditorTemplateKeys> { }
}
