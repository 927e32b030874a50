// Stand-in for the DevExpress enum DevExpress.DataAccess.ConnectionParameters.AdvantageServerType.
namespace DevExpress.DataAccess.ConnectionParameters {
	public enum AdvantageServerType {
		Local,
		Remote,
		Internet
	}
}
