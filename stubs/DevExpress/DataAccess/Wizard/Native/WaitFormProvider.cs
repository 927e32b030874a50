// Stand-in for the DevExpress class DevExpress.DataAccess.Wizard.Native.WaitFormProvider.
using System;
using System.Threading;
using DevExpress.Data;

namespace DevExpress.DataAccess.Wizard.Native {
	public class WaitFormProvider : IDisposable {
		readonly DevExpress.DataAccess.Wizard.Services.IWaitFormActivator activator;
		public WaitFormProvider(DevExpress.DataAccess.Wizard.Services.IWaitFormActivator activator, DevExpress.DataAccess.Native.Wizard.CancellationTokenHook hook, string caption) {
			this.activator = activator;
			Hook = hook;
			if(activator != null) {
				activator.ShowWaitForm(true, true, true);
				activator.SetWaitFormCaption(caption);
			}
		}
		public DevExpress.DataAccess.Native.Wizard.CancellationTokenHook Hook { get; private set; }
		public void Dispose() {
			if(activator != null)
				activator.CloseWaitForm();
		}
	}
}
