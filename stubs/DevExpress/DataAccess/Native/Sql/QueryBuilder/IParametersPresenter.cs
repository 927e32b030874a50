// Stand-in for the DevExpress interface DevExpress.DataAccess.Native.Sql.QueryBuilder.IParametersPresenter.
using DevExpress.Data;

namespace DevExpress.DataAccess.Native.Sql.QueryBuilder {
	public interface IParametersPresenter {
	}
}
