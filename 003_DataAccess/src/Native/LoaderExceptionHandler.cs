/*
 * Exception handler that chooses a user message by exception type. Cancellation and out-of-memory
 * each get their own text. Anything else gets a general error text followed by the base handler's
 * message. Each of the three texts can be overridden, and while it is unset (null) its getter
 * returns a localized default.
 */
using System;
using DevExpress.DataAccess.UI.Localization;
using DevExpress.Mvvm;
using DevExpress.Xpf.DataAccess.WaitForm;

namespace DevExpress.Xpf.DataAccess.Native {
    public class LoaderExceptionHandler : ExceptionHandler {
        string errorsMessage;
        string cancelledMessage;
        string outOfMemoryMessage;

        /// <summary>
        /// The base handler receives the message box callback and null for its second argument.
        /// </summary>
        public LoaderExceptionHandler(Action<Action<IMessageBoxService>> doWithMessageBoxService)
            : base(doWithMessageBoxService, null) { }

        public string ErrorsMessage {
            get {
                return errorsMessage ?? DataAccessUILocalizer.GetString(DataAccessUIStringId.LoadingDataException);
            }
            set { errorsMessage = value; }
        }
        public string CancelledMessage {
            get {
                return cancelledMessage ?? DataAccessUILocalizer.GetString(DataAccessUIStringId.LoadingDataSourceAborted);
            }
            set { cancelledMessage = value; }
        }
        public string OutOfMemoryMessage {
            get {
                return outOfMemoryMessage ?? DataAccessUILocalizer.GetString(DataAccessUIStringId.LoadingDatasourceOutOfMemoryError);
            }
            set { outOfMemoryMessage = value; }
        }
        protected override string GetMessage(Exception exception) {
            if(exception is OperationCanceledException)
                return CancelledMessage;
            if(exception is OutOfMemoryException)
                return OutOfMemoryMessage;
            // Two newlines separate the heading from the details, giving the heading, a blank
            // line, then the base message.
            return string.Format("{0}{1}{1}{2}", ErrorsMessage, Environment.NewLine, base.GetMessage(exception));
        }
    }
}
