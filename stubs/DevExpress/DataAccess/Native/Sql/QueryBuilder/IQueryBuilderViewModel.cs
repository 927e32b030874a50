// Stand-in for the DevExpress interface DevExpress.DataAccess.Native.Sql.QueryBuilder.IQueryBuilderViewModel.
using System.Drawing;
using DevExpress.DataAccess.Sql;
using DevExpress.Mvvm;

namespace DevExpress.DataAccess.Native.Sql.QueryBuilder {
	public interface IQueryBuilderViewModel {
		SelectionList Selection { get; }
	}
}
