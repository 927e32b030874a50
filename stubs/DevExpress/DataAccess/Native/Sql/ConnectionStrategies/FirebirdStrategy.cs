// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.ConnectionStrategies.FirebirdStrategy.
namespace DevExpress.DataAccess.Native.Sql.ConnectionStrategies {
	public class FirebirdStrategy : ConnectionParametersStrategyBase {
		public FirebirdStrategy() {
			SetDefault(ConnectionParameterEdits.Port, "3050");
		}
	}
}
