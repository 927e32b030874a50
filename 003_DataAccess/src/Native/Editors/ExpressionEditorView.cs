/*
 * Connects an expression editor presenter to a modal dialog. Start builds a view model from the
 * stored expression string and the presenter's Context, then shows the dialog with OK and Cancel
 * commands. Each button handler commits the editor's input into expressionString, raises the
 * matching Ok or Cancel event to the presenter, and lets the dialog close only if Stop has been
 * called. Warning sends presenter messages to a message box service. RegisterPresenter must run
 * before Start, because Start reads presenter.Context.
 */
using System;
using DevExpress.Data.Controls.ExpressionEditor;
using DevExpress.DataAccess.UI.Localization;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Utils;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class ExpressionEditorView2 : IExpressionEditorView {
        readonly IExpressionEditorDialogAccessor expressionEditorTemplatedDialog;
        readonly IMessageBoxAccessor messageBoxAccessor;
        readonly IParameterService parameterService;
        readonly bool useLegacyExpressionEditor;
        IExpressionEditorPresenter presenter;
        /// <summary>
        /// Set to true only by Stop and never reset. Once it is true, any later button click is
        /// allowed to close the dialog.
        /// </summary>
        bool canStop;
        string expressionString;
        EventHandler cancel;
        EventHandler ok;
        public ExpressionEditorView2(IExpressionEditorDialogAccessor expressionEditorDialogAccessor, IMessageBoxAccessor messageBoxAccessor, IParameterService parameterService, bool useLegacyExpressionEditor) {
            this.expressionEditorTemplatedDialog = expressionEditorDialogAccessor;
            this.messageBoxAccessor = messageBoxAccessor;
            this.parameterService = parameterService;
            this.useLegacyExpressionEditor = useLegacyExpressionEditor;
        }

        string IExpressionEditorView.ExpressionString { get { return expressionString; } set { expressionString = value; } }
        event EventHandler IView<IExpressionEditorPresenter>.Cancel { add { cancel += value; } remove { cancel -= value; } }
        event EventHandler IView<IExpressionEditorPresenter>.Ok { add { ok += value; } remove { ok -= value; } }
        void IView<IExpressionEditorPresenter>.BeginUpdate() {}
        void IView<IExpressionEditorPresenter>.EndUpdate() {}
        void IView<IExpressionEditorPresenter>.RegisterPresenter(IExpressionEditorPresenter presenter) { this.presenter = presenter; }

        void IView<IExpressionEditorPresenter>.Start() {
            // If no dialog accessor was supplied, nothing is shown and neither Ok nor Cancel is
            // ever raised.
            if(expressionEditorTemplatedDialog==null)
                return;
            expressionEditorTemplatedDialog.DoWithService(dialog => {
                var viewModel = ExpressionEditorViewModel.Create(expressionString, presenter.Context, parameterService, useLegacyExpressionEditor);

                var buttons = new OkCancelCommandManager().GenerateCommands(e => {
                        // The editor's input is committed before the event is raised, so the
                        // presenter reads the current text through ExpressionString.
                        Prepare(viewModel);
                        ok.Do(x => x.Invoke(this, EventArgs.Empty));
                        // If no Ok handler called Stop, the close is cancelled and the dialog
                        // stays open for further editing.
                        e.Cancel = !canStop;
                    }, e => {
                        Prepare(viewModel);
                        cancel.Do(x => x.Invoke(this, EventArgs.Empty));
                        e.Cancel = !canStop;
                    });

                dialog.ShowDialog(buttons, DataAccessUILocalizer.GetString(DataAccessUIStringId.ExpressionEditorViewTitle), viewModel);
            });
        }
        void IView<IExpressionEditorPresenter>.Stop() { canStop = true; }

        void IView<IExpressionEditorPresenter>.Warning(string message) {
            if(messageBoxAccessor == null)
                return;

            messageBoxAccessor.DoWithService(dialog => dialog.ShowMessage(message, DataAccessUILocalizer.GetString(DataAccessUIStringId.MessageBoxWarningTitle), MessageButton.OK, MessageIcon.Warning));
        }

        /// <summary>
        /// Apply is called first so that the view model's ExpressionString reflects the editor
        /// before it is copied into the field the presenter reads.
        /// </summary>
        void Prepare(ExpressionEditorViewModel viewModel) {
            viewModel.ExpressionEditorApplier.Apply();
            expressionString = viewModel.ExpressionString;
        }
    }
}
