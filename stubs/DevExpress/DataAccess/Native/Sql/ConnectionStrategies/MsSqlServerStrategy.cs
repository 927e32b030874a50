// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.ConnectionStrategies.MsSqlServerStrategy.
namespace DevExpress.DataAccess.Native.Sql.ConnectionStrategies {
	public class MsSqlServerStrategy : ConnectionParametersStrategyBase {
	}
}
