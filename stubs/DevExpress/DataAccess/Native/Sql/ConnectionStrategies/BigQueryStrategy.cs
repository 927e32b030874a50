// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.ConnectionStrategies.BigQueryStrategy.
namespace DevExpress.DataAccess.Native.Sql.ConnectionStrategies {
	public class BigQueryStrategy : ConnectionParametersStrategyBase {
	}
}
