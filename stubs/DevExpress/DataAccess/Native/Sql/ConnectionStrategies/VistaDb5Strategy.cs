// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.ConnectionStrategies.VistaDb5Strategy.
namespace DevExpress.DataAccess.Native.Sql.ConnectionStrategies {
	public class VistaDb5Strategy : ConnectionParametersStrategyBase {
		public VistaDb5Strategy() {
			SetDefault(ConnectionParameterEdits.ServerBased, 1);
		}
	}
}
