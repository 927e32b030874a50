// Stand-in for the DevExpress interface DevExpress.DataAccess.Wizard.Presenters.IConnectionParametersControl.
namespace DevExpress.DataAccess.Wizard.Presenters {
	public interface IConnectionParametersControl {
		DevExpress.DataAccess.ConnectionParameters.BigQueryAuthorizationType AuthTypeBigQuery { get; set; }
		DevExpress.DataAccess.ConnectionParameters.MsSqlAuthorizationType AuthTypeMsSql { get; set; }
		string CustomString { get; set; }
		string Database { get; set; }
		string DataSetID { get; set; }
		string FileName { get; set; }
		string Hostname { get; set; }
		string KeyFileName { get; set; }
		string OAuthClientID { get; set; }
		string OAuthClientSecret { get; set; }
		string OAuthRefreshToken { get; set; }
		string Password { get; set; }
		string Port { get; set; }
		DevExpress.DataAccess.ConnectionParameters.MySqlSslMode MySqlSslMode { get; set; }
		string ProjectID { get; set; }
		bool ServerBased { get; set; }
		string ServerName { get; set; }
		string ServerNameLookup { get; set; }
		DevExpress.DataAccess.ConnectionParameters.AdvantageServerType ServerTypeAdvantage { get; set; }
		string ServiceEmail { get; set; }
		string UserName { get; set; }
	}
}
