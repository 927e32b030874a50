/*
 * Reports connection failures through the loader's message-box error handling, using
 * connection-specific texts and unwrapping an inner exception when there is one.
 */
using System;
using DevExpress.DataAccess.Native.Wizard;
using DevExpress.DataAccess.UI.Localization;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess.Native {
    public class ConnectionExceptionHandler : IExceptionHandler {
        readonly Action<Action<IMessageBoxService>> doWithMessageBoxService;

        public ConnectionExceptionHandler(Action<Action<IMessageBoxService>> doWithMessageBoxService) {
            this.doWithMessageBoxService = doWithMessageBoxService;
        }
        bool IExceptionHandler.AnyExceptions {
            get { throw new NotSupportedException(); }
        }
        void IExceptionHandler.HandleException(Exception exception) {
            // A new handler is built on every call, so these two texts apply only to this
            // exception; the out-of-memory text keeps its localized default.
            IExceptionHandler loaderExceptionHandler = new LoaderExceptionHandler(doWithMessageBoxService) {
                ErrorsMessage = DataAccessUILocalizer.GetString(DataAccessUIStringId.WizardCannotConnectMessage),
                CancelledMessage = "Connection has been aborted."
            };
            // The inner exception is preferred. For example, an outer exception wrapping an
            // OperationCanceledException is reported with the cancelled text rather than the error
            // text.
            loaderExceptionHandler.HandleException(exception.InnerException ?? exception);
        }
    }
}
