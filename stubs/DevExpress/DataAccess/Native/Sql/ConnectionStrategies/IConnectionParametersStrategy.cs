// Stand-in for the DevExpress interface DevExpress.DataAccess.Native.Sql.ConnectionStrategies.IConnectionParametersStrategy.
namespace DevExpress.DataAccess.Native.Sql.ConnectionStrategies {
	public interface IConnectionParametersStrategy {
		int GetDefaultIndex(ConnectionParameterEdits edit);
		string GetDefaultText(ConnectionParameterEdits edit);
	}
}
