// Stand-in for the DevExpress interface DevExpress.Xpf.DataAccess.QueryBuilder.IQueryBuilderUI.
using System.ComponentModel;
using DevExpress.Data;
using DevExpress.DataAccess.Native.Sql.MasterDetail;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess.QueryBuilder {
	public interface IQueryBuilderUI {
		IDisplayNameProvider DisplayNameProvider { get; }
		DevExpress.Xpf.DataAccess.Native.Editors.IJoinEditorDialogAccessor JoinEditorDialogAccessor { get; }
		IMessageBoxAccessor MessageBoxAccessor { get; }
		bool UseLightMode { get; }
	}
}
