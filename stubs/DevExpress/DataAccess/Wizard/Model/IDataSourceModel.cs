// Stand-in for the DevExpress interface DevExpress.DataAccess.Wizard.Model.IDataSourceModel.
using System.Threading;
using DevExpress.Data;

namespace DevExpress.DataAccess.Wizard.Model {
	public interface IDataSourceModel {
		string DataSourceName { get; set; }
		object DataSchema { get; set; }
	}
}
