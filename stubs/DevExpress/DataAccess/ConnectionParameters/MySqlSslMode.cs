// Stand-in for the DevExpress enum DevExpress.DataAccess.ConnectionParameters.MySqlSslMode.
namespace DevExpress.DataAccess.ConnectionParameters {
	public enum MySqlSslMode {
		Default,
		None
	}
}
