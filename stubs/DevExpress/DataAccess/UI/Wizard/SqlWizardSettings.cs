// Stand-in for the DevExpress class DevExpress.DataAccess.UI.Wizard.SqlWizardSettings.
namespace DevExpress.DataAccess.UI.Wizard {
	public class SqlWizardSettings {
		public SqlDataProviders AvailableDataProviders { get; set; } = SqlDataProviders.All;
		public DevExpress.DataAccess.Wizard.SensitiveInfoSavingBehavior DatabaseCredentialsSavingBehavior { get; set; }
		public bool DisableNewConnections { get; set; }
		public bool EnableCustomSql { get; set; }
		public bool LegacyMasterDetailEditor { get; set; }
		public bool QueryBuilderDiagramView { get; set; }
		public bool QueryBuilderLight { get; set; }
		public bool MultiQueryWizard { get; set; }
	}
}
