/*
 * Offers the programs that students can be taken over from and starts the chosen transfer.
 * ShowDialog shows the source list and, after a positive result with a selection, calls Start. For
 * the entry with a null application, Start runs a column-mapping dialog; otherwise CreateTransfer
 * maps the application to a Transfer. The transfer runs on a background STA thread while the main
 * window shows progress. ShowResult reports the outcome on the main window's dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.Data.Transfers;
using Jalbebex.Ttg.Dialogs.Views;
using Jalbebex.Ttg.Engine.UI;

namespace Jalbebex.Ttg.Dialogs.ViewModels
{
    /// <summary>
    /// Auswahl des Programms, aus dem Schüler übernommen werden, und Start der passenden Übernahme.
    /// </summary>
    public sealed class TransferViewModel : ViewModelBase, IProceedControl
    {
        private TransferSource selectedSource;

        public TransferViewModel()
        {
            this.Title = "Datenübernahme aus anderen Programmen";
            this.HelpId = "011";
            // The last entry has no application, which Start treats as another data source with
            // its own column mapping.
            this.Sources = new List<TransferSource>
            {
                new TransferSource(TransferApplication.Tlh, "Teacher's Little Helper", "Datenbank von Teacher's Little Helper (*.mdb): Schüler, Textbausteine und Zeugnislayout"),
                new TransferSource(TransferApplication.Classic, "Teacher's Little Helper Klassisch", "Datenbank von Teacher's Little Helper Klassisch (*.mdb): Schüler, Textbausteine und Kopfbereich"),
                new TransferSource(TransferApplication.Sibank, "Sibank", "dBASE-Datenbank aus Sibank (*.dbf)"),
                new TransferSource(TransferApplication.SibankXml, "Sibank XML", "XML-Export aus Sibank (*.xml oder *.zip)"),
                new TransferSource(TransferApplication.WinSchool, "WinSchool", "dBASE-Datenbank aus WinSchool, eine Datei je Klasse (*.dbf)"),
                new TransferSource(TransferApplication.Magellan, "Magellan", "Excel-Export aus Magellan (*.xls)"),
                new TransferSource(TransferApplication.Danis, "DaNiS", "DaNiS-Server (MySQL)"),
                new TransferSource(null, "Sonstige Datenquelle", "dBASE, Excel oder Text (*.dbf, *.xls, *.xlsx, *.txt, *.csv) mit eigener Zuordnung der Spalten")
            };
        }

        public IList<TransferSource> Sources { get; private set; }

        public TransferSource SelectedSource
        {
            get { return this.selectedSource; }
            set
            {
                if (this.selectedSource != value)
                {
                    this.selectedSource = value;
                    this.RaisePropertyChanged(nameof(this.SelectedSource));
                    // CanProceed depends on the selection, so its binding is refreshed as well.
                    this.RaisePropertyChanged(nameof(this.CanProceed));
                }
            }
        }

        public bool CanProceed
        {
            get { return this.SelectedSource != null; }
        }

        /// <summary>
        /// Zeigt die Auswahl und startet die gewählte Übernahme.
        /// </summary>
        public static void ShowDialog()
        {
            var viewModel = new TransferViewModel();
            // The selection is checked again after the dialog, so a positive result without a
            // selection starts nothing.
            if (Dialog.Show(viewModel, new TransferView(), "Weiter", "Abbrechen") == DialogResult.Positive && viewModel.SelectedSource != null)
            {
                // Application may be null here, which selects the column-mapping transfer in
                // Start.
                Start(viewModel.SelectedSource.Application);
            }
        }

        public bool Proceed()
        {
            return this.CanProceed;
        }

        /// <summary>
        /// Gibt die Übernahme für ein Programm zurück.
        /// </summary>
        public static Transfer CreateTransfer(TransferApplication application)
        {
            // Each listed application has its own Transfer class; any other value throws
            // NotSupportedException, which Start turns into an information message.
            switch (application)
            {
                case TransferApplication.Tlh:
                    return new TeachersLittleHelperTransfer();
                case TransferApplication.Classic:
                    return new TeachersLittleHelperClassicTransfer();
                case TransferApplication.Sibank:
                    return new SibankTransfer();
                case TransferApplication.SibankXml:
                    return new SibankXmlTransfer();
                case TransferApplication.WinSchool:
                    return new WinSchoolTransfer();
                case TransferApplication.Magellan:
                    return new MagellanTransfer();
                case TransferApplication.Danis:
                    return new DanisTransfer();
                default:
                    throw new NotSupportedException("Diese Datenübernahme ist in dieser Version nicht enthalten.");
            }
        }

        /// <summary>
        /// Startet die Übernahme: ohne Programm die Übernahme aus einer sonstigen Datenquelle mit Zuordnung der Spalten.
        /// </summary>
        public static void Start(TransferApplication? application)
        {
            Transfer transfer;
            // Null stands for the other-sources entry: the user picks a table and maps its columns
            // before any transfer object exists.
            if (application == null)
            {
                var dynamicViewModel = new DynamicTransferViewModel();
                // Cancelling, or confirming without a table, returns before any progress display
                // or thread.
                if (Dialog.Show(dynamicViewModel, new DynamicTransferView(), "Übernehmen", "Abbrechen", true) != DialogResult.Positive || dynamicViewModel.Table == null)
                {
                    return;
                }

                transfer = new DynamicTransfer(dynamicViewModel.Table, dynamicViewModel.ColumnMapping);
            }
            else
            {
                try
                {
                    transfer = CreateTransfer(application.Value);
                }
                catch (NotSupportedException ex)
                {
                    Dialog.ShowInfo("Die Datenübernahme ist nicht möglich", ex.Message);
                    return;
                }
            }

            // Die Übernahme wartet auf Dialoge im Hauptfenster und zeigt Dateidialoge: sie läuft in einem eigenen STA-Thread.
            MainWindow.BeginProgress("Datenübernahme");
            // The thread captures transfer, and Start returns as soon as the thread is launched,
            // so callers do not wait for the result.
            var thread = new Thread(() =>
            {
                TransferResult transferResult;
                int result = transfer.Start(out transferResult);
                // Ending the progress display and showing the result need the UI thread; Invoke
                // blocks the worker until both are done.
                MainWindow.Instance.Dispatcher.Invoke(() =>
                {
                    MainWindow.EndProgress();
                    ShowResult(result, transferResult);
                });
            });
            // The apartment state must be set before Start, because it cannot change once the
            // thread runs.
            thread.SetApartmentState(ApartmentState.STA);
            // A background thread does not keep the process alive, so closing the application ends
            // a running transfer.
            thread.IsBackground = true;
            thread.Start();
        }

        private static void ShowResult(int result, TransferResult transferResult)
        {
            // On failure, the error message mentions the emergency backup that was made before the
            // transfer.
            if (result == Transfer.Failure)
            {
                Dialog.ShowError("Die Datenübernahme ist fehlgeschlagen", "Die Daten konnten nicht gelesen oder gespeichert werden. Vor der Übernahme wurde eine Notfallsicherung angelegt.", null, false, false);
                return;
            }

            // Any result other than Success or Failure ends without a message.
            if (result != Transfer.Success)
            {
                return;
            }

            // Success without counts shows only the completion message.
            if (transferResult == null)
            {
                Dialog.ShowInfo("Die Datenübernahme wurde abgeschlossen");
                return;
            }

            // Counts appear in the order added, updated, unchanged and incomplete; for example, 3,
            // 1, 0, 2 report three new students, one updated, none unchanged and two not taken
            // over.
            Dialog.ShowInfo("Die Datenübernahme wurde abgeschlossen", string.Format(
                "Neu übernommene Schüler: {0}\nAktualisierte Schüler: {1}\nBereits vorhandene, nicht geänderte Schüler: {2}\nSchüler mit unvollständigen Daten (nicht übernommen): {3}",
                transferResult.AddedStudents, transferResult.UpdatedStudents, transferResult.IgnoredStudents, transferResult.InvalidStudents));
        }

        /// <summary>
        /// Describes one entry of the source list; the constructor fixes all three values.
        /// </summary>
        public sealed class TransferSource
        {
            public TransferSource(TransferApplication? application, string title, string description)
            {
                this.Application = application;
                this.Title = title;
                this.Description = description;
            }

            public TransferApplication? Application { get; private set; }

            public string Title { get; private set; }

            public string Description { get; private set; }
        }
    }
}
