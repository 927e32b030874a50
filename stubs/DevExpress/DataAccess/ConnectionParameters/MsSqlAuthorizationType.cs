// Stand-in for the DevExpress enum DevExpress.DataAccess.ConnectionParameters.MsSqlAuthorizationType.
namespace DevExpress.DataAccess.ConnectionParameters {
	public enum MsSqlAuthorizationType {
		Windows,
		SqlServer
	}
}
