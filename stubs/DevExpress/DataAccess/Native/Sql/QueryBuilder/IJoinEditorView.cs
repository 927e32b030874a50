// Stand-in for the DevExpress interface DevExpress.DataAccess.Native.Sql.QueryBuilder.IJoinEditorView.
using System.Collections.Generic;
using System.Drawing;
using DevExpress.DataAccess.Sql;
using DevExpress.Mvvm;

namespace DevExpress.DataAccess.Native.Sql.QueryBuilder {
	public interface IJoinEditorView {
		bool EditJoin(DevExpress.DataAccess.Sql.Join join, IDictionary<string, IEnumerable<string>> tables);
	}
}
