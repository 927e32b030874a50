using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Jalbebex.Ttg.Dialogs.ViewModels;
using Jalbebex.Ttg.Dialogs.Views;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Text.Resources;
using Jalbebex.Ttg.ViewModels;

namespace Jalbebex.Ttg
{
    public static partial class Program
    {
        /// <summary>
        /// Startet TLH to Go. Der Starter übergibt "/e" (Notfallsicherung einlesen), "/m" (Datensicherung einlesen)
        /// oder "/sync" (die Daten der mobilen Installation übernehmen).
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            var application = new JalbebexApplication();
            var commandLine = args.Select(a => a.ToLowerInvariant()).ToArray();

            var viewModel = new MainWindowViewModel();
            var window = new MainWindow {DataContext = viewModel};
            viewModel.MainWindowView = window;

            window.Loaded += async (s, e) =>
            {
                viewModel.Load();
                if (commandLine.Contains("/sync"))
                {
                    await ImportSyncFileAsync(viewModel);
                }
                else if (commandLine.Contains("/m") || commandLine.Contains("/e"))
                {
                    new ChildWindow(new BackupViewModel(), new BackupView(), Strings.Close).ShowModal();
                }
            };

            var isSaved = false;
            window.Closing += async (s, e) =>
            {
                // Nach dem Einlesen einer Sicherung (Tag) wird nichts mehr gespeichert.
                if (isSaved || Equals(window.Tag, true)) return;
                e.Cancel = true;
                try
                {
                    await viewModel.SaveAsync();
                }
                catch (Exception ex)
                {
                    JalbebexApplication.LogException(ex);
                }
                isSaved = true;
                window.Close();
            };

            return application.Run(window);
        }

        private static async Task ImportSyncFileAsync(MainWindowViewModel viewModel)
        {
            var path = Path.Combine(Folder.LocalAppData, "Temp\\Sync.ttgexp");
            if (!File.Exists(path)) return;

            bool succeeded;
            var importViewModel = new ImportViewModel(path, out succeeded);
            if (succeeded)
            {
                await viewModel.ShowWorkspaceAsync(importViewModel);
            }
        }
    }
}
