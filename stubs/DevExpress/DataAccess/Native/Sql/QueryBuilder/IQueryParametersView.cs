// Stand-in for the DevExpress interface DevExpress.DataAccess.Native.Sql.QueryBuilder.IQueryParametersView.
using System.Collections.Generic;
using DevExpress.Data;

namespace DevExpress.DataAccess.Native.Sql.QueryBuilder {
	public interface IQueryParametersView : DevExpress.DataAccess.Wizard.Services.IView<IParametersPresenter> {
		IEnumerable<DevExpress.DataAccess.Sql.QueryParameter> GetResult();
		void Initialize(IEnumerable<DevExpress.DataAccess.Sql.QueryParameter> parameters);
	}
}
