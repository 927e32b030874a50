// Stand-in for the DevExpress enum DevExpress.Xpf.DataAccess.Themes.DataAccessThemeKeys.
using DevExpress.Data;
using DevExpress.DataAccess.Native.Sql.MasterDetail;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess.Themes {
	public enum DataAccessThemeKeys {
		LegacyMasterDetailEditorDialogServiceTemplate
	}

	public class DataAccessThemeKeyExtension : DevExpress.Xpf.Utils.Themes.ThemeKeyExtensionBase<DataAccessThemeKeys> {
	}
}
