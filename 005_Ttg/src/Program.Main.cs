/*
 * Starts the application by registering error reporting and opening the database. Only if that
 * succeeds does it build the main window and its view model. On load, the view model is filled
 * and, with /sync on the command line, a pending sync file is offered for import. Closing is
 * intercepted once so the data can be saved before the window really closes, and the exit code
 * from Run is returned.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Jalbebex.Ttg.DataAccessLayer;
using Jalbebex.Ttg.Dialogs.ViewModels;
using Jalbebex.Ttg.Dialogs.Views;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.ViewModels;

namespace Jalbebex.Ttg
{
    public static partial class Program
    {
        /// <summary>
        /// Startet TLH to Go. Mit "/sync" übernimmt es die Daten der mobilen Installation; Sicherungen ("/e", "/m")
        /// liest der Starter mit Rescue ein.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            var application = new JalbebexApplication();
            ErrorReport.Service = new Services.ErrorReportingService();
            // Lowercased so that "/SYNC" or "/Sync" also match the check below.
            var commandLine = args.Select(a => a.ToLowerInvariant()).ToArray();

            if (!DataAccessManager.LoadDatabase())
            {
                Dialog.ShowError("Die Datenbank konnte nicht geöffnet werden", "Bitte vergewissern Sie sich, dass der Datenbankserver gestartet ist, und starten Sie TLH to Go anschließend erneut.");
                // Without a database, no window is created and the exit code is 0.
                return 0;
            }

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
            };

            var isSaved = false;
            window.Closing += async (s, e) =>
            {
                // Nach dem Einlesen einer Sicherung (Tag) wird nichts mehr gespeichert.
                if (isSaved || Equals(window.Tag, true)) return;
                // The first close is cancelled so SaveAsync can be awaited; afterwards, isSaved
                // lets the second Close pass straight through. A failed save is only logged, and
                // the window still closes.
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

            // Blocks until shutdown; a code passed to Application.Shutdown, as Restart does,
            // becomes the return value.
            return application.Run(window);
        }

        private static Task ImportSyncFileAsync(MainWindowViewModel viewModel)
        {
            var path = Path.Combine(Folder.LocalAppData, "Temp\\Sync.ttgexp");
            if (!File.Exists(path)) return Task.CompletedTask;

            // Die Synchronisation übernimmt alle Schüler der mobilen Installation vollständig; die Auswahl zeigt SyncView.
            bool succeeded;
            // The constructor reports through succeeded whether it can go on; only then is the
            // dialog shown, and the import starts only on the positive button.
            var syncViewModel = new SyncViewModel(viewModel, path, out succeeded);
            if (succeeded && Dialog.Show(syncViewModel, new SyncView(), "Synchronisieren", "Abbrechen", true) == DialogResult.Positive)
            {
                syncViewModel.StartImport();
            }
            // All the work above runs synchronously, so the returned task is already complete.
            return Task.CompletedTask;
        }
    }
}
