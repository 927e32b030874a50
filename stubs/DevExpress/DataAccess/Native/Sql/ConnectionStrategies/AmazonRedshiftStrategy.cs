// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.ConnectionStrategies.AmazonRedshiftStrategy.
namespace DevExpress.DataAccess.Native.Sql.ConnectionStrategies {
	public class AmazonRedshiftStrategy : ConnectionParametersStrategyBase {
		public AmazonRedshiftStrategy() {
			SetDefault(ConnectionParameterEdits.Port, "5439");
		}
	}
}
