// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.ConnectionStrategies.TeradataStrategy.
namespace DevExpress.DataAccess.Native.Sql.ConnectionStrategies {
	public class TeradataStrategy : ConnectionParametersStrategyBase {
		public TeradataStrategy() {
			SetDefault(ConnectionParameterEdits.Port, "1025");
		}
	}
}
