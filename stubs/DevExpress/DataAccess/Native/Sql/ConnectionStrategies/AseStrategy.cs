// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.ConnectionStrategies.AseStrategy.
namespace DevExpress.DataAccess.Native.Sql.ConnectionStrategies {
	public class AseStrategy : ConnectionParametersStrategyBase {
		public AseStrategy() {
			SetDefault(ConnectionParameterEdits.Port, "5000");
		}
	}
}
