/*
 * Presents a set of query parameters for editing in a dialog and hands the edited set back.
 * Initialize wraps each QueryParameter in a ParameterViewModel held in an observable collection,
 * Start passes ShowParametersEditor to the dialog callback, and GetResult converts the collection
 * back, so Initialize must come before GetResult. The host subscribes to Ok and Cancel, which
 * RaiseOk and RaiseCancel fire with this view as sender, and Warning shows a message box. The
 * nested QueryParametersViewModel bundles the collection, the parameter service, a preview-data
 * delegate and the legacy-editor flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using DevExpress.DataAccess.Native.Sql.QueryBuilder;
using DevExpress.DataAccess.UI.Localization;
using DevExpress.DataAccess.Wizard;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Utils;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.DataAccess.DataSourceWizard;
using DevExpress.Xpf.Utils;
using DevExpress.DataAccess.Sql;
using System.Collections.ObjectModel;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    partial class QueryParametersView : IQueryParametersView {
        /// <summary>
        /// These callbacks run the given action against a service that the caller supplies, so the
        /// view keeps only the callbacks and never the services.
        /// </summary>
        System.Action<Action<IMessageBoxService>> doWithMessageBoxService;
        Action<Action<IDialogService>> doWithQueryParametersEditor;
        ObservableCollection<ParameterViewModel> parameters;
        IParametersPresenter presenter;
        /// <summary>
        /// Stays false unless the four-argument constructor sets it.
        /// </summary>
        bool useLegacyExpressionEditor;
        DevExpress.DataAccess.Wizard.Services.IParameterService parameterService;
        EventHandler ok;
        EventHandler cancel;
        public QueryParametersView(Action<Action<IMessageBoxService>> doWithMessageBoxService, Action<Action<IDialogService>> doWithQueryParametersEditor, IParameterService parameterService) {
            this.doWithMessageBoxService = doWithMessageBoxService;
            this.doWithQueryParametersEditor = doWithQueryParametersEditor;
            this.parameterService = parameterService;
        }
        public QueryParametersView(Action<Action<IMessageBoxService>> doWithMessageBoxService, Action<Action<IDialogService>> doWithQueryParametersEditor, IParameterService parameterService, bool useLegacyExpressionEditor) : this(doWithMessageBoxService, doWithQueryParametersEditor, parameterService) {
            this.useLegacyExpressionEditor = useLegacyExpressionEditor;
        }
        event EventHandler IView<IParametersPresenter>.Ok {
            add { ok += value; }
            remove { ok -= value; }
        }
        event EventHandler IView<IParametersPresenter>.Cancel {
            add { cancel += value; }
            remove { cancel -= value; }
        }
        void IView<IParametersPresenter>.BeginUpdate() { }
        void IView<IParametersPresenter>.EndUpdate() { }
        /// <summary>
        /// Select is deferred, so the conversion reads the collection as it is when the result is
        /// enumerated, including edits made after this call. Before Initialize the collection is
        /// null and Select throws.
        /// </summary>
        IEnumerable<QueryParameter> IQueryParametersView.GetResult() {
            return parameters.Select(QueryParameter.FromIParameter);
        }
        void IQueryParametersView.Initialize(IEnumerable<QueryParameter> parameters) {
            // Each call replaces the collection. Every view model gets the service's Parameters
            // list, fetched through With.
            this.parameters = new ObservableCollection<ParameterViewModel>(
                parameters.Select(x => ParameterViewModel.Create(x, parameterService.With(y => y.Parameters))));
        }
        void IView<IParametersPresenter>.RegisterPresenter(IParametersPresenter presenter) {
            this.presenter = presenter;
        }
        void IView<IParametersPresenter>.Start() {
            // Showing the editor is left to the callback, which supplies the dialog service to
            // ShowParametersEditor.
            doWithQueryParametersEditor(ShowParametersEditor);
        }
        void IView<IParametersPresenter>.Stop() { }
        void IView<IParametersPresenter>.Warning(string message) {
            // Warnings use the localized warning title, a single OK button and a warning icon.
            doWithMessageBoxService(dialog => dialog.ShowMessage(message, DataAccessUILocalizer.GetString(DataAccessUIStringId.MessageBoxWarningTitle), MessageButton.OK, MessageIcon.Warning));
        }

        void RaiseOk() {
            ok.Do(x => x(this, EventArgs.Empty));
        }
        void RaiseCancel() {
            cancel.Do(x => x(this, EventArgs.Empty));
        }

        /// <summary>
        /// Read-only bundle of what the parameters editor works with. getPreviewData is only stored
        /// and exposed, and it is never invoked here.
        /// </summary>
        class QueryParametersViewModel {
            readonly ObservableCollection<ParameterViewModel> parameters;
            readonly DevExpress.DataAccess.Wizard.Services.IParameterService parameterService;
            readonly Func<PreviewData> getPreviewData;
            readonly bool useLegacyExpressionEditor;
            public QueryParametersViewModel(ObservableCollection<ParameterViewModel> parameters, DevExpress.DataAccess.Wizard.Services.IParameterService parameterService, Func<PreviewData> getPreviewData) {
                this.parameters = parameters;
                this.parameterService = parameterService;
                this.getPreviewData = getPreviewData;
            }
            public QueryParametersViewModel(ObservableCollection<ParameterViewModel> parameters, DevExpress.DataAccess.Wizard.Services.IParameterService parameterService, Func<PreviewData> getPreviewData, bool useLegacyExpressionEditor) : this(parameters, parameterService, getPreviewData) {
                this.useLegacyExpressionEditor = useLegacyExpressionEditor;
            }
            public ObservableCollection<ParameterViewModel> Parameters { get { return parameters; } }
            public DevExpress.DataAccess.Wizard.Services.IParameterService ParameterService { get { return parameterService; } }
            public Func<PreviewData> GetPreviewData { get { return getPreviewData; } }
            public bool UseLegacyExpressionEditor { get { return useLegacyExpressionEditor; } }
        }
    }
}
