// Stand-in for the DevExpress class DevExpress.DataAccess.Native.Sql.DbDataConnectionControlsHelperBase.
using System;
using System.Collections;
using System.Threading;
using DevExpress.Data;

namespace DevExpress.DataAccess.Native.Sql {
	public abstract class DbDataConnectionControlsHelperBase {
		protected abstract DevExpress.DataAccess.Wizard.Native.WaitFormProvider CreateWaitFormProvider(DevExpress.DataAccess.Native.Wizard.CancellationTokenHook hook);
		protected abstract DevExpress.DataAccess.Wizard.Services.IExceptionHandler ExceptionHandler { get; }
		protected abstract IList Databases { get; }
		protected abstract void ShowError();
		protected void FillItemsListCore(GetItemsListDelegate getItems) {
			Databases.Clear();
			var hook = new DevExpress.DataAccess.Native.Wizard.CancellationTokenHook();
			try {
				using(CreateWaitFormProvider(hook))
					foreach(var item in getItems(hook.Token))
						Databases.Add(item);
			} catch(Exception e) {
				ExceptionHandler.HandleException(e);
				ShowError();
			}
		}
	}
}
