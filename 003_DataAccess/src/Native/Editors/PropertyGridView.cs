/*
 * Implements the property grid view by showing a modal dialog through an injected dialog accessor.
 * Start wraps the current parameter in a PropertyGridViewModel and shows it with OK and Cancel
 * commands. Each command copies the parameter back and raises the matching event for the
 * presenter. The dialog then stays open unless Stop has been called by that time. Warning shows a
 * message box. BeginUpdate, EndUpdate and RegisterPresenter do nothing.
 */
using System;
using System.Collections.Generic;
using DevExpress.Data;
using DevExpress.DataAccess.Native.ParametersGrid;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Utils;
using DevExpress.DataAccess.UI.Localization;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    class PropertyGridView : IPropertyGridView {
        readonly IExternalParameterEditorDialogAccessor createExternalParameterDialogAccessor;
        readonly IMessageBoxAccessor messageBoxAccessor;
        readonly IParameterService parameterService;

        /// <summary>
        /// Set by Stop and not cleared in this class, so once set, any later OK or Cancel closes
        /// the dialog.
        /// </summary>
        bool canStop;
        IParameter parameter;
        EventHandler cancel;
        EventHandler ok;

        public PropertyGridView(IExternalParameterEditorDialogAccessor createExternalParameterDialogAccessor, IMessageBoxAccessor messageBoxAccessor, IParameterService parameterService) {
            this.createExternalParameterDialogAccessor = createExternalParameterDialogAccessor;
            this.messageBoxAccessor = messageBoxAccessor;
            this.parameterService = parameterService;
        }

        IParameter IPropertyGridView.Parameter {
            get { return parameter; }
            set { parameter = value; }
        }

        event EventHandler IView<IPropertyGridPresenter>.Cancel {
            add { cancel += value; }
            remove { cancel -= value; }
        }

        event EventHandler IView<IPropertyGridPresenter>.Ok {
            add { ok += value; }
            remove { ok -= value; }
        }

        void IView<IPropertyGridPresenter>.BeginUpdate() { }

        void IView<IPropertyGridPresenter>.EndUpdate() { }

        void IView<IPropertyGridPresenter>.RegisterPresenter(IPropertyGridPresenter presenter) { }

        void IView<IPropertyGridPresenter>.Start() {
            // With no dialog accessor, Start shows nothing and neither event is ever raised.
            if (createExternalParameterDialogAccessor == null)
                return;
            createExternalParameterDialogAccessor.DoWithService(dialog => {
                string dialogTitle = null;
                if (parameterService != null)
                    dialogTitle = parameterService.CreateParameterString;
                // The parameter service's text is the title when it has one; otherwise the
                // localized create-parameter string is used.
                dialogTitle = dialogTitle ?? DataAccessUILocalizer.GetString(DataAccessUIStringId.QueryFilter_CreateQueryParameter);

                var viewModel = PropertyGridViewModel.Create(parameter);

                // The first handler serves OK and the second Cancel. e.Cancel is set after the
                // event is raised, so a Stop call made by a subscriber during the event lets the
                // dialog close.
                IEnumerable<UICommand> uiCommands = new OkCancelCommandManager().GenerateCommands(e => {
                    Prepare(viewModel);
                    // Do skips the call when nothing is subscribed, and in that case the dialog
                    // stays open unless Stop ran earlier.
                    ok.Do(x => x(this, EventArgs.Empty));
                    e.Cancel = !canStop;
                }, e => {
                    Prepare(viewModel);
                    cancel.Do(x => x(this, EventArgs.Empty));
                    e.Cancel = !canStop;
                });

                dialog.ShowDialog(uiCommands, dialogTitle, viewModel);
            });
        }

        /// <summary>
        /// Points the field at the parameter the dialog shows, so event handlers that read
        /// Parameter see that instance even if it was replaced after Start.
        /// </summary>
        void Prepare(PropertyGridViewModel viewModel) {
            parameter = viewModel.Parameter;
        }

        void IView<IPropertyGridPresenter>.Stop() {
            canStop = true;
        }

        void IView<IPropertyGridPresenter>.Warning(string message) {
            // Without a message box accessor the warning is silently dropped.
            if (messageBoxAccessor == null)
                return;
            messageBoxAccessor.DoWithService(dialog => dialog.ShowMessage(message, DataAccessUILocalizer.GetString(DataAccessUIStringId.MessageBoxWarningTitle), MessageButton.OK, MessageIcon.Warning));
        }
    }
}
