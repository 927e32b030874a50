// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.ConnectionStrategies.AdvantageStrategy.
namespace DevExpress.DataAccess.Native.Sql.ConnectionStrategies {
	public class AdvantageStrategy : ConnectionParametersStrategyBase {
	}
}
