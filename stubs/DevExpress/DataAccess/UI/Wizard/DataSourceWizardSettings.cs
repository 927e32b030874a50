// Stand-in for the DevExpress class DevExpress.DataAccess.UI.Wizard.DataSourceWizardSettings.
namespace DevExpress.DataAccess.UI.Wizard {
	public class DataSourceWizardSettings {
		public SqlWizardSettings SqlWizardSettings { get; set; } = new SqlWizardSettings();
		public EFWizardSettings EFWizardSettings { get; set; } = new EFWizardSettings();
	}
}
