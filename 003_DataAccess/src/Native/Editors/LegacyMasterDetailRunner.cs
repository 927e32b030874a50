/*
 * Runs the legacy master-detail editor as a modal dialog. Run builds a view model around a
 * presenter and creates OK and Cancel commands that apply the view model. It shows the view model
 * through a dialog service loaded from a theme template and attached to the active window. It
 * returns true only when the dialog closes with the OK command.
 */
using System;
using System.Linq;
using System.Windows;
using DevExpress.DataAccess.Native.Sql.MasterDetail;
using DevExpress.DataAccess.UI.Localization;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.DataAccess.Themes;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class LegacyMasterDetailRunner : IMasterDetailRunner {
        readonly LegacyEditorSettings settings;
        readonly IMessageBoxAccessor messageBoxAccessor;

        public LegacyMasterDetailRunner(LegacyEditorSettings settings, IMessageBoxAccessor messageBoxAccessor) {
            this.settings = settings;
            this.messageBoxAccessor = messageBoxAccessor;
        }

        bool IMasterDetailRunner.Run(MasterDetailModel model, MasterDetailRunnerContext context) {
            IMasterDetailEditorViewModel viewModel = MasterDetailViewModel.Create(this.messageBoxAccessor, this.settings, false);
            // The presenter's callback throws NotSupportedException if it is ever invoked from
            // this editor.
            viewModel.Initialize(new MasterDetailPresenter(model, context, _ => { throw new NotSupportedException(); }));
            var commands = new OkCancelCommandManager().GenerateCommands(e => viewModel.Do(x => x.Apply(e)));
            var result = false;
            DoWithLegacyMasterDetailDialogService(
                dialog => {
                    // Stays false when no template or owner window is found, because the action
                    // never runs.
                    result = dialog.ShowDialog(commands,
                        string.Format(DataAccessUILocalizer.GetString(DataAccessUIStringId.MasterDetailEditorEditQueryRelations), this.settings.Name),
                        viewModel) == commands.Single(x => Equals(x.Id, MessageResult.OK));
                });
            return result;
        }

        void DoWithLegacyMasterDetailDialogService(Action<IDialogService> action) {
            var themeKey = new DataAccessThemeKeyExtension() { ResourceKey = DataAccessThemeKeys.LegacyMasterDetailEditorDialogServiceTemplate };
            // A new element is created only to look up the theme resource. A missing template ends
            // the call without showing anything.
            var serviceTemplate = (DataTemplate)new FrameworkElement().TryFindResource(themeKey);
            if(serviceTemplate == null) return;
            var dialogService = serviceTemplate.LoadFromTemplate<IDialogService>();
            GetOwner().Do(window => {
                var attachable = dialogService as AttachableObjectBase;
                // The service is attached to the owner window while the action runs and is
                // detached after it returns.
                attachable.Do(x => x.Attach(window));
                action(dialogService);
                attachable.Do(x => x.Detach());
            });
        }

        Window GetOwner() {
            // Returns no owner when there is no application or when called off its UI thread.
            // Otherwise SingleOrDefault picks the active window, or null when none is active.
            if(System.Windows.Application.Current == null || !System.Windows.Application.Current.Dispatcher.CheckAccess())
                return null;
            return System.Windows.Application.Current.With(app => app.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive));
        }
    }
}
