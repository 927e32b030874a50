// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.ConnectionStrategies.PervasiveStrategy.
namespace DevExpress.DataAccess.Native.Sql.ConnectionStrategies {
	public class PervasiveStrategy : ConnectionParametersStrategyBase {
	}
}
