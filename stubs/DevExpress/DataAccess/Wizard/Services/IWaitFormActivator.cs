// Stand-in for the DevExpress interface DevExpress.DataAccess.Wizard.Services.IWaitFormActivator.
using DevExpress.Mvvm;

namespace DevExpress.DataAccess.Wizard.Services {
	public interface IWaitFormActivator {
		void ShowWaitForm(bool fadeIn, bool fadeOut, bool useDelay);
		void CloseWaitForm();
		void SetWaitFormCaption(string caption);
		void SetWaitFormDescription(string message);
	}
}
