// Stand-in for the DevExpress interface DevExpress.Xpf.DataAccess.Native.Editors.IJoinEditorUI.
using DevExpress.Data;
using DevExpress.DataAccess.Native.Sql.MasterDetail;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
	public interface IJoinEditorUI {
		IMessageBoxAccessor MessageBoxAccessor { get; }
	}
}
