// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.ConnectionStrategies.Access2007Strategy.
namespace DevExpress.DataAccess.Native.Sql.ConnectionStrategies {
	public class Access2007Strategy : ConnectionParametersStrategyBase {
		public Access2007Strategy() {
			SetDefault(ConnectionParameterEdits.ServerBased, 1);
		}
	}
}
