// Stand-in for the DevExpress delegate DevExpress.Xpf.DataAccess.Native.Editors.RenameParameterEventHandler.
using DevExpress.Data;
using DevExpress.DataAccess.Native.Sql;
using DevExpress.DataAccess.Native.Sql.QueryBuilder;
using DevExpress.DataAccess.Sql;
using DevExpress.DataAccess.UI.Localization;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
	public delegate void RenameParameterEventHandler(object sender, RenameParameterEventArgs e);
}
