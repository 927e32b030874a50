// Stand-in for the DevExpress class DevExpress.DataAccess.UI.Wizard.EFWizardSettings.
namespace DevExpress.DataAccess.UI.Wizard {
	public class EFWizardSettings {
		public bool ShowBrowseButton { get; set; }
	}
}
