// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.ConnectionStrategies.SQLiteStrategy.
namespace DevExpress.DataAccess.Native.Sql.ConnectionStrategies {
	public class SQLiteStrategy : ConnectionParametersStrategyBase {
		public SQLiteStrategy() {
			SetDefault(ConnectionParameterEdits.ServerBased, 1);
		}
	}
}
