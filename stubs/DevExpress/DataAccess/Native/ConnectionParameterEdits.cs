// Stand-in for the DevExpress enum DevExpress.DataAccess.Native.ConnectionParameterEdits.
namespace DevExpress.DataAccess.Native {
	public enum ConnectionParameterEdits {
		BigQueryAuthorizationType,
		CustomString,
		DataSetID,
		Database,
		FileName,
		Hostname,
		KeyFileName,
		MsSqlAuthorizationType,
		OAuthClientID,
		OAuthClientSecret,
		OAuthRefreshToken,
		Password,
		Port,
		ProjectID,
		ServerBased,
		ServerName,
		ServerTypeAdvantage,
		ServiceEmail,
		UserName
	}
}
