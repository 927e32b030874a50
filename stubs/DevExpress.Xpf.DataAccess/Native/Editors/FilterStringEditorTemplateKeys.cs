// Stand-in for the DevExpress enum DevExpress.Xpf.DataAccess.Native.Editors.FilterStringEditorTemplateKeys.
using DevExpress.Data;
using DevExpress.DataAccess.Native.Sql.MasterDetail;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
	public enum FilterStringEditorTemplateKeys {
		Template
	}
}
