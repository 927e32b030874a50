// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.ConnectionStrategies.Db2Strategy.
namespace DevExpress.DataAccess.Native.Sql.ConnectionStrategies {
	public class Db2Strategy : ConnectionParametersStrategyBase {
		public Db2Strategy() {
			SetDefault(ConnectionParameterEdits.Port, "50000");
		}
	}
}
