// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.ConnectionStrategies.MsSqlServerCeStrategy.
namespace DevExpress.DataAccess.Native.Sql.ConnectionStrategies {
	public class MsSqlServerCeStrategy : ConnectionParametersStrategyBase {
		public MsSqlServerCeStrategy() {
			SetDefault(ConnectionParameterEdits.ServerBased, 1);
		}
	}
}
