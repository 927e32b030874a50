/*
 * Fills a caller-supplied list with database names while a wait form is shown, and reports
 * failures through a message box. FillLookupEdit creates a helper that holds the list, the wait
 * form activator, the exception handler, the message box accessor and an optional error text. It
 * then calls the base class's FillItemsListCore. The overridden members below hand these values to
 * that base loading logic.
 */
using System.Collections;
using DevExpress.DataAccess.Localization;
using DevExpress.DataAccess.Native.Sql;
using DevExpress.DataAccess.Native.Wizard;
using DevExpress.DataAccess.UI.Localization;
using DevExpress.DataAccess.Wizard.Native;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess.Native {
    public class DbDataConnectionControlsHelper : DbDataConnectionControlsHelperBase {
        readonly IExceptionHandler exceptionHandler;
        readonly string errorMessage;
        readonly IWaitFormActivator waitFormActivator;
        readonly IMessageBoxAccessor messageBoxAccessor;
        readonly IList items;

        /// <summary>
        /// Private, so FillLookupEdit is the only place that creates instances.
        /// </summary>
        DbDataConnectionControlsHelper(IList items, IWaitFormActivator waitFormActivator, IExceptionHandler exceptionHandler, IMessageBoxAccessor messageBoxAccessor, string errorMessage) {
            this.items = items;
            this.exceptionHandler = exceptionHandler;
            this.errorMessage = errorMessage;
            this.messageBoxAccessor = messageBoxAccessor;
            this.waitFormActivator = waitFormActivator;
        }

        /// <summary>
        /// getItems produces the entries. A null errorMessage makes ShowError fall back to the
        /// localized cannot-load-databases text.
        /// </summary>
        public static void FillLookupEdit(IList items, GetItemsListDelegate getItems, IWaitFormActivator waitFormActivator, IExceptionHandler exceptionHandler, IMessageBoxAccessor doWithMessageBoxService, string errorMessage = null) {
            new DbDataConnectionControlsHelper(items, waitFormActivator, exceptionHandler, doWithMessageBoxService, errorMessage)
                .FillItemsListCore(getItems);
        }

        /// <summary>
        /// The wait form gets the localized database-connection caption and the cancellation hook
        /// supplied by the base class.
        /// </summary>
        protected override WaitFormProvider CreateWaitFormProvider(CancellationTokenHook hook) {
            return new WaitFormProvider(waitFormActivator, hook, DataAccessLocalizer.GetString(DataAccessStringId.WaitFormDBConnectionCaption));
        }
        protected override IExceptionHandler ExceptionHandler {
            get { return exceptionHandler; }
        }
        /// <summary>
        /// The caller's list is exposed to the base class as the collection to fill.
        /// </summary>
        protected override IList Databases {
            get { return items; }
        }
        /// <summary>
        /// Shows an error box with only an OK button. errorMessage replaces the default body text,
        /// but the title is always the localized error title.
        /// </summary>
        protected override void ShowError() {
            messageBoxAccessor.DoWithService(service => service.ShowMessage(errorMessage
                ?? DataAccessUILocalizer.GetString(DataAccessUIStringId.MessageCannotLoadDatabasesList),
                DataAccessUILocalizer.GetString(DataAccessUIStringId.MessageBoxErrorTitle),
                MessageButton.OK,
                MessageIcon.Error,
                MessageResult.OK));
        }
    }
}
