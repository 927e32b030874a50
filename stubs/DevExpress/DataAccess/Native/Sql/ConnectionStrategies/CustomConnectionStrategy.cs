// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.ConnectionStrategies.CustomConnectionStrategy.
namespace DevExpress.DataAccess.Native.Sql.ConnectionStrategies {
	public class CustomConnectionStrategy : ConnectionParametersStrategyBase {
		public CustomConnectionStrategy() {
			SetDefault(ConnectionParameterEdits.ServerBased, 1);
		}
	}
}
