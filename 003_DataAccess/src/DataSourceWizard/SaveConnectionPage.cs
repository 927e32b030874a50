/*
 * View model for the wizard page that asks whether to save a connection and its credentials under
 * a name; the wizard decides which options are offered.
 */
using DevExpress.DataAccess.UI.Localization;
using DevExpress.DataAccess.Wizard.Views;
using DevExpress.Mvvm.DataAnnotations;

namespace DevExpress.Xpf.DataAccess.DataSourceWizard {
	[POCOViewModel]
	public class SaveConnectionPage : WizardPageBase, ISaveConnectionPageView {
		public override string Description {
			get { return DataAccessUIStringId.WizardPageSaveConnection.GetString(); } }

		public virtual string ConnectionName { get; set; }
		public virtual bool ShouldSaveConnectionString { get; set; }
		public virtual bool ShouldSaveCredentials { get; set; }
		public virtual bool CanSaveConnectionString { get; protected set; }
		public virtual bool CanSaveCredentials { get; protected set; }
		
		void ISaveConnectionPageView.SetCanSaveToStorage(bool value) {
			// Availability and default go together: allowing storage also checks the option, and
			// forbidding it unchecks it.
			ShouldSaveConnectionString = value;
			CanSaveConnectionString = value;
		}
		void ISaveConnectionPageView.SetConnectionUsesServerAuth(bool value) {
			// Only availability changes here; ShouldSaveCredentials keeps its value.
			CanSaveCredentials = value;
		}
	}
}
