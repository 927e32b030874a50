// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.ConnectionStrategies.OracleStrategy.
namespace DevExpress.DataAccess.Native.Sql.ConnectionStrategies {
	public class OracleStrategy : ConnectionParametersStrategyBase {
	}
}
