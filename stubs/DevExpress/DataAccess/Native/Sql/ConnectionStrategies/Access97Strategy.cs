// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.ConnectionStrategies.Access97Strategy.
namespace DevExpress.DataAccess.Native.Sql.ConnectionStrategies {
	public class Access97Strategy : ConnectionParametersStrategyBase {
		public Access97Strategy() {
			SetDefault(ConnectionParameterEdits.ServerBased, 1);
		}
	}
}
