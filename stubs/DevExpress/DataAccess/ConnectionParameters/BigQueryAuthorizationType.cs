// Stand-in for the DevExpress enum DevExpress.DataAccess.ConnectionParameters.BigQueryAuthorizationType.
namespace DevExpress.DataAccess.ConnectionParameters {
	public enum BigQueryAuthorizationType {
		OAuth,
		PrivateKeyFile
	}
}
