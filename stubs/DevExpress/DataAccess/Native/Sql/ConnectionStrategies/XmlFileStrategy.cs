// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.ConnectionStrategies.XmlFileStrategy.
namespace DevExpress.DataAccess.Native.Sql.ConnectionStrategies {
	public class XmlFileStrategy : ConnectionParametersStrategyBase {
		public XmlFileStrategy() {
			SetDefault(ConnectionParameterEdits.ServerBased, 1);
		}
	}
}
