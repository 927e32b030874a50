// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.ConnectionStrategies.PostgreStrategy.
namespace DevExpress.DataAccess.Native.Sql.ConnectionStrategies {
	public class PostgreStrategy : ConnectionParametersStrategyBase {
		public PostgreStrategy() {
			SetDefault(ConnectionParameterEdits.Port, "5432");
		}
	}
}
