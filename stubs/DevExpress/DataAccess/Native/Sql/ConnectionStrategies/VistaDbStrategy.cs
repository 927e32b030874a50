// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.ConnectionStrategies.VistaDbStrategy.
namespace DevExpress.DataAccess.Native.Sql.ConnectionStrategies {
	public class VistaDbStrategy : ConnectionParametersStrategyBase {
		public VistaDbStrategy() {
			SetDefault(ConnectionParameterEdits.ServerBased, 1);
		}
	}
}
