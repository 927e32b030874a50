// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.ConnectionStrategies.MySqlStrategy.
namespace DevExpress.DataAccess.Native.Sql.ConnectionStrategies {
	public class MySqlStrategy : ConnectionParametersStrategyBase {
		public MySqlStrategy() {
			SetDefault(ConnectionParameterEdits.Port, "3306");
		}
	}
}
