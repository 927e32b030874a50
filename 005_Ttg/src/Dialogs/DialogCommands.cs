/*
 * Holds the static commands that open settings dialogs as modal child windows. Show loads the
 * stored settings of the view model first, then shows it with the given button texts and saves
 * when the result is true. When there is no abort button, as for the template manager, it saves
 * however the window closes. The password command can run only while the provider is an
 * AccessProvider, which its cast relies on.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Jalbebex.Ttg.DataAccessLayer;
using Jalbebex.Ttg.Dialogs.ViewModels;
using Jalbebex.Ttg.Dialogs.Views;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.DataAccessLayer;
using Jalbebex.Ttg.Engine.UI;

namespace Jalbebex.Ttg.Dialogs
{
    /// <summary>
    /// Die Befehle des Menüs "Extras", die die Einstellungsdialoge öffnen.
    /// </summary>
    public static class DialogCommands
    {
        public static ICommand ShowTemplateManager { get; } = new RelayCommand(p => Show(new TemplateManagerViewModel(), new TemplateManagerView(), "Schließen", null));

        public static ICommand ShowCheckedReportModes { get; } = new RelayCommand(p => Show(new CheckedReportModeManagerViewModel(), new CheckedReportModeManagerView()));

        public static ICommand ShowSortOrder { get; } = new RelayCommand(p => Show(new SortOrderViewModel(), new SortOrderView()));

        public static ICommand ShowArchiveOptions { get; } = new RelayCommand(p => Show(new ArchiveOptionsViewModel(), new ArchiveOptionsView()));

        /// <summary>
        /// Das Kennwort gibt es nur für eine Access-Datenbank.
        /// </summary>
        public static ICommand ShowPassword { get; } = new RelayCommand(
            p => new ChildWindow(new PasswordViewModel(((AccessProvider)DataAccessManager.Provider).Path), new PasswordView(), "Schließen").ShowModal(),
            p => DataAccessManager.Provider is AccessProvider);

        /// <summary>
        /// Load runs before the window is built, so the view opens with the stored values. A result
        /// other than true skips saving, unless abortText is null.
        /// </summary>
        private static void Show<T>(T viewModel, UserControl view, string proceedText = "Speichern", string abortText = "Abbrechen") where T : ViewModelBase, IPersistent
        {
            viewModel.Load();
            new ChildWindow(viewModel, view, proceedText, abortText, result =>
            {
                if (result == true || abortText == null)
                    viewModel.Save();
            }).ShowModal();
        }
    }
}
