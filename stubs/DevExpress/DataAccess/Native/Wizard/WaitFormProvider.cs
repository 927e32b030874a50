// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Wizard.WaitFormProvider.
using System;
using System.Threading;
using DevExpress.Data;

namespace DevExpress.DataAccess.Native.Wizard {
	public class WaitFormProvider : IDisposable {
		readonly DevExpress.DataAccess.Wizard.Services.IWaitFormActivator activator;
		public WaitFormProvider(DevExpress.DataAccess.Wizard.Services.IWaitFormActivator activator, CancellationTokenHook hook, string caption) {
			this.activator = activator;
			Hook = hook;
			if(activator != null) {
				activator.ShowWaitForm(true, true, true);
				activator.SetWaitFormCaption(caption);
			}
		}
		public CancellationTokenHook Hook { get; private set; }
		public void Dispose() {
			if(activator != null)
				activator.CloseWaitForm();
		}
	}
}
