// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.ConnectionStrategies.AsaStrategy.
namespace DevExpress.DataAccess.Native.Sql.ConnectionStrategies {
	public class AsaStrategy : ConnectionParametersStrategyBase {
		public AsaStrategy() {
			SetDefault(ConnectionParameterEdits.Port, "2638");
		}
	}
}
