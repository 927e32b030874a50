/*
 * Runs the query builder by handing the base class its schema, connection, parameter and
 * validation services plus an expression-editor context, and supplies the WPF view when asked. The
 * dialog and message-box callbacks, the wizard options and the display-name provider are held only
 * to be passed into each view that CreateView makes.
 */
using System;
using DevExpress.Data;
using DevExpress.DataAccess.Native.Sql.QueryBuilder;
using DevExpress.DataAccess.Sql;
using DevExpress.DataAccess.UI.Wizard;
using DevExpress.DataAccess.Wizard;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.Mvvm;
using DevExpress.Xpf.ExpressionEditor;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class QueryBuilderRunner : QueryBuilderRunnerBase {
        readonly Action<Action<IDialogService>> queryBuilderDialogService;
        readonly Action<System.Action<IMessageBoxService>> messageBoxService;
        readonly SqlWizardOptions options;
        readonly IDisplayNameProvider displayNameProvider;

        public QueryBuilderRunner(Action<Action<IDialogService>> queryBuilderDialogService, Action<System.Action<IMessageBoxService>> messageBoxService, IDBSchemaProviderEx schemaProvider, DBSchema dbSchema, SqlDataConnection connection, IParameterService parameterService, ICustomQueryValidator customQueryValidator, SqlWizardOptions options, IDisplayNameProvider displayNameProvider) : base(schemaProvider, dbSchema, connection, parameterService, customQueryValidator, ExpressionEditorContextHelper.GetContext(true, true, false, null)) {
            this.options = options;
            this.displayNameProvider = displayNameProvider;
            this.queryBuilderDialogService = queryBuilderDialogService;
            this.messageBoxService = messageBoxService;
        }

        /// <summary>
        /// Each call builds a new view around the given view model and the base's ParameterService.
        /// No command manager is passed, so the view creates its own OkCancelCommandManager.
        /// </summary>
        protected override IQueryBuilderView CreateView(QueryBuilderViewModel vm) {
            return new QueryBuilderView(queryBuilderDialogService, messageBoxService, vm, ParameterService, options, displayNameProvider);
        }
    }
}
