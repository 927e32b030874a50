// Stand-in for the DevExpress class DevExpress.Xpf.DataAccess.WaitForm.ExceptionHandler.
using System;
using DevExpress.Data;
using DevExpress.DataAccess.Native.Sql.MasterDetail;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess.WaitForm {
	public class ExceptionHandler : DevExpress.DataAccess.Wizard.Services.IExceptionHandler {
		readonly Action<Action<IMessageBoxService>> doWithMessageBoxService;
		readonly string caption;
		bool anyExceptions;
		public ExceptionHandler(Action<Action<IMessageBoxService>> doWithMessageBoxService, string caption) {
			this.doWithMessageBoxService = doWithMessageBoxService;
			this.caption = caption;
		}
		public bool AnyExceptions { get { return anyExceptions; } }
		public void HandleException(Exception exception) {
			anyExceptions = true;
			var message = GetMessage(exception);
			doWithMessageBoxService(service => service.ShowMessage(message, caption ?? DevExpress.DataAccess.UI.Localization.DataAccessUILocalizer.GetString(DevExpress.DataAccess.UI.Localization.DataAccessUIStringId.MessageBoxErrorTitle), MessageButton.OK, MessageIcon.Error));
		}
		protected virtual string GetMessage(Exception exception) {
			return exception.Message;
		}
	}
}
