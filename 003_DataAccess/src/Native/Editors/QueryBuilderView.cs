/*
 * Shows the query builder as a modal dialog through a callback that supplies an IDialogService,
 * with OK handling that can keep the dialog open. Start generates the OK and cancel commands and
 * shows the dialog with a view model made once in the constructor. Pressing OK raises the Ok
 * event; if any handler calls ShowError during it, the close is cancelled and the error flag is
 * cleared for the next attempt. Stop and Dispose do nothing.
 */
using System;
using DevExpress.Data;
using DevExpress.DataAccess.Sql;
using DevExpress.DataAccess.UI.Localization;
using DevExpress.DataAccess.Wizard;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.DataAccess.Native.Sql.QueryBuilder;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    class QueryBuilderView : DevExpress.DataAccess.Sql.IQueryBuilderView, IDisposable {
        readonly Action<Action<IDialogService>> queryBuilderDialogService;
        readonly Action<Action<IMessageBoxService>> messageBoxService;
        readonly QueryBuilderDialogServiceViewModel queryBuilderDialogServiceViewModel;
        readonly IOkCancelCommandManager okCancelCommandManager;
        readonly IQueryBuilderViewModel vm;
        readonly IDisplayNameProvider displayNameProvider;
        readonly SqlWizardOptions options;
        /// <summary>
        /// Set by ShowError and consumed by the OK handler in Start; it ties an error reported
        /// during Ok to cancelling that one close.
        /// </summary>
        bool hasError;
        EventHandler ok;
        public QueryBuilderView(Action<Action<IDialogService>> queryBuilderDialogService, Action<Action<IMessageBoxService>> messageBoxService, IQueryBuilderViewModel vm,
            IParameterService parameterService, SqlWizardOptions options, IDisplayNameProvider displayNameProvider, IOkCancelCommandManager okCancelCommandManager = null) {
            this.options = options;
            this.queryBuilderDialogService = queryBuilderDialogService;
            this.messageBoxService = messageBoxService;
            this.okCancelCommandManager = okCancelCommandManager ?? new OkCancelCommandManager();
            this.vm = vm;
            this.displayNameProvider = displayNameProvider;
            queryBuilderDialogServiceViewModel = new QueryBuilderDialogServiceViewModel(vm, parameterService, options, displayNameProvider);
        }
        event EventHandler IQueryBuilderView.Ok {
            add { ok += value; }
            remove { ok -= value; }
        }
        void IQueryBuilderView.ShowError(string message) {
            hasError = true;
            messageBoxService(dialog =>
                dialog.ShowMessage(message, DataAccessUILocalizer.GetString(DataAccessUIStringId.MessageBoxWarningTitle), MessageButton.OK, MessageIcon.Warning));
        }
        void IQueryBuilderView.Start() {
            queryBuilderDialogService(dialog => {
                // Order matters here. Ok must run before e.Cancel is read from hasError, or errors
                // raised by its handlers would not stop the close. Resetting the flag afterwards
                // stops an old error from blocking a later OK.
                var commands = okCancelCommandManager.GenerateCommands(e => {
                    ok.Do(x => x(this, EventArgs.Empty));
                    e.Cancel = hasError;
                    hasError = false;
                }, null);
                var result = dialog.ShowDialog(commands, DataAccessUILocalizer.GetString(DataAccessUIStringId.QueryBuilder), queryBuilderDialogServiceViewModel);
            });
        }
        void IQueryBuilderView.Stop() { }
        void IDisposable.Dispose() { }
    }
}
