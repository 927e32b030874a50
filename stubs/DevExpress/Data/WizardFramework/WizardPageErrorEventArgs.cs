// Stand-in for the DevExpress class DevExpress.Data.WizardFramework.WizardPageErrorEventArgs.
using System;

namespace DevExpress.Data.WizardFramework {
	public class WizardPageErrorEventArgs : EventArgs {
		public WizardPageErrorEventArgs(string errorMessage) {
			ErrorMessage = errorMessage;
		}
		public string ErrorMessage { get; private set; }
	}
}
