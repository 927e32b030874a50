/*
 * Drives a data hand-off screen. The user picks students, subjects, text modules and templates in
 * an embedded selection view, then hands them off either as a .ttgexp file or by sending them
 * encrypted to chosen accounts over a network service. Both paths collect the selection the same
 * way and keep only the ratings whose student and subject were both picked. Interactive runs stop
 * when subjects are picked without students, or when any collected object carries an error text.
 * Both paths then serialize through NewDataExchange.Export, with a property filter driven by the
 * picture and notes toggles. The teamwork path sends the data only after the user confirms
 * recipients in an account picker.
 */
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.Dialogs.ViewModels;
using Jalbebex.Ttg.Dialogs.Views;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.Network;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Engine.UI.ViewModels;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.Noon.Engine.Core;
using Jalbebex.Ttg.Noon.Engine.Encryption;
using Jalbebex.Ttg.Views;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;

namespace Jalbebex.Ttg.ViewModels
{
    using Engine = Jalbebex.Ttg.BusinessLogicLayer.Models;

    /// <summary>
    /// Serves as a workspace and implements IPersistent through Load and Save; the only state it
    /// keeps is the export toggles and the current selection.
    /// </summary>
    public sealed class ExportViewModel
        :
        WorkspaceViewModel,
        IPersistent
    {
        #region Constructors

        /// <summary>
        /// Creates the selection view model and binds a new SelectionView to it; Load can later
        /// replace the view model and rebind the same view.
        /// </summary>
        public ExportViewModel()
        {
            SelectionViewModel = new SelectionViewModel();
            SelectionView = new SelectionView() { DataContext = SelectionViewModel };
            
            Title = "Datenweitergabe";
            HelpId = "010";
        }

        #endregion

        #region Properties

        /// <summary>
        /// Raises the change only when a different instance is assigned, so a replacement made in
        /// Load reaches the bindings.
        /// </summary>
        public SelectionViewModel SelectionViewModel { get { return selectionViewModel; } private set { if (selectionViewModel != value) { selectionViewModel = value; RaisePropertyChanged("SelectionViewModel"); } } }
        public SelectionView SelectionView { get; private set; }

        public bool SendMail { get { return sendMail; } set { if (sendMail != value) { sendMail = value; RaisePropertyChanged("SendMail"); } } }
        public bool ExportPicture { get { return exportPicture; } set { if (exportPicture != value) { exportPicture = value; RaisePropertyChanged("ExportPicture"); } } }
        public bool ExportNotes { get { return exportNotes; } set { if (exportNotes != value) { exportNotes = value; RaisePropertyChanged("ExportNotes"); } } }
        /// <summary>
        /// Passes an empty property name, which under the INotifyPropertyChanged convention signals
        /// that every property changed, so all bindings on this view model refresh.
        /// </summary>
        public bool ExportDocumentation { get { return exportDocumentation; } set { if (exportDocumentation != value) { exportDocumentation = value; RaisePropertyChanged(""); } } }
        public bool ExportRecord { get { return exportRecord; } set { if (exportRecord != value) { exportRecord = value; RaisePropertyChanged(""); } } }
        public bool ExportReport
        {
            get { return exportReport; }
            set
            {
                if (exportReport != value)
                {
                    exportReport = value;

                    // Searches the children of the first template root for the node whose Object
                    // is the string "Ankreuzzeugnisse" and copies the flag onto its selection, so
                    // switching reports on or off also ticks or unticks that template. This needs
                    // Templates to hold at least one root, because First() throws on an empty
                    // sequence.
                    var reportsNode = SelectionViewModel.Templates.First().Children.FirstOrDefault(c => (string)c.Object == "Ankreuzzeugnisse");
                    if (reportsNode != null)
                        reportsNode.IsSelected = exportReport;

                    RaisePropertyChanged("ExportReport");
                }
            }
        }

        #endregion Properties

        #region Commands

        /// <summary>
        /// Always reports that the workspace may close; the only state here is the current
        /// selection and toggles.
        /// </summary>
        public override bool CanClose { get { return true; } }

        /// <summary>
        /// Each command is built once and cached in its field, so every binding receives the same
        /// instance.
        /// </summary>
        public ICommand CloseCommand { get { return closeCommand ?? (closeCommand = new RelayCommand(p => Close(), null, "Zurück")); } }

        /// <summary>
        /// Both export commands share CanStartExport. The file command's parameter, if it is a
        /// string, is used as the target path.
        /// </summary>
        public ICommand StartExportCommand { get { return startExportCommand ?? (startExportCommand = new RelayCommand(StartExport, CanStartExport, "Als Datei weitergeben")); } }
        public ICommand StartTeamworkExportCommand { get { return startTeamworkExportCommand ?? (startTeamworkExportCommand = new RelayCommand(StartTeamworkExport, CanStartExport, "Per Teamwork senden")); } }

        #endregion

        #region Methods

        /// <summary>
        /// Discards the previous selection by creating a fresh SelectionViewModel. It creates a
        /// view only if none exists, rebinds the view's DataContext, and always returns true.
        /// </summary>
        public bool Load()
        {
            SelectionViewModel = new SelectionViewModel();
            if (SelectionView == null)
                SelectionView = new SelectionView();
            SelectionView.DataContext = SelectionViewModel;

            return true;
        }

        /// <summary>
        /// Nothing here needs persisting, so it reports success.
        /// </summary>
        public bool Save()
        {
            return true;
        }

        /// <summary>
        /// Enabled when at least one business object or one template is selected. A selection of
        /// subjects alone enables the commands, but the export still stops at the class or student
        /// check.
        /// </summary>
        private bool CanStartExport(object parameter)
        {
            int numberOfStudents = SelectionViewModel.GetSelectedBusinessObjects().Count();
            int numberOfTemplates = SelectionViewModel.GetSelectedTemplates().Count();

            return (numberOfStudents > 0) || (numberOfTemplates > 0);
        }

        private void StartExport(object parameter)
        {
            // A missing or non-string parameter becomes null, which selects the interactive path
            // with the save dialog, wait dialog, validation stop and completion message.
            string fileName = parameter as string;

            var objects = SelectionViewModel.GetSelectedBusinessObjects();
            var templates = SelectionViewModel.GetSelectedTemplates();
            var students = objects.Where(o => o is Engine.Student).Cast<Engine.Student>().ToList();
            // Keeps a subject only if it is visible in at least one of the fourteen slots
            // IsVisible0 to IsVisible13, has any tag, or has one of the three absence titles; the
            // result is then sorted.
            var subjects = objects.Where(o => o is Engine.Subject).Cast<Engine.Subject>().Where(s => s.IsVisible0 == true || s.IsVisible1 == true || s.IsVisible2 == true || s.IsVisible3 == true || s.IsVisible4 == true || s.IsVisible5 == true || s.IsVisible6 == true || s.IsVisible7 == true || s.IsVisible8 == true || s.IsVisible9 == true || s.IsVisible10 == true || s.IsVisible11 == true || s.IsVisible12 == true || s.IsVisible13 == true || s.HasAnyTag || s.Title == "Versäumniszeit" || s.Title == "Unentschuldigt" || s.Title == "Verspätung").Sort().ToList();
            var textModules = objects.Where(o => o is Engine.TextModule).Cast<Engine.TextModule>().ToList();
            // Takes ratings from the whole repository and keeps one only when both its student and
            // its subject are in the selection. For example, 2 students and 3 kept subjects give
            // at most the ratings of those 6 pairs.
            var ratings = Engine.Rating.Repository.Where(r => students.Contains(r.Student) && subjects.Contains(r.Subject)).ToList();

            // Subjects without students would match no ratings. Text modules or templates alone
            // pass, because then the subject count is zero.
            if (subjects.Count > 0 && students.Count == 0)
            {
                Dialog.ShowInfo("Bitte markieren Sie mindestens eine Klasse bzw. einen Schüler");
                return;
            }

            // Falls back to the user's Personal folder when no folder was stored or the stored one
            // no longer exists.
            string initialDirectory = AppConfig.GetValue("ExportViewModel.InitialDirectory") as string;

            if (initialDirectory == null || Directory.Exists(initialDirectory) == false)
                initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            // The dialog is built even when a file name was supplied, but it is shown only when
            // none was. The default name carries the current date formatted as year_month_day.
            var fileDialog = new Microsoft.Win32.SaveFileDialog()
            {
                Title = "Auswahl der Datei für die Datenweitergabe",
                InitialDirectory = initialDirectory,
                FileName = $"Datenweitergabe vom {MyDateTime.Now.ToString("yyyy_MM_dd")}{".ttgexp"}",
                Filter =  "TLH to Go - Datenweitergabe (*.ttgexp)|*.ttgexp",
                DefaultExt = ".ttgexp",
                AddExtension = true
            };

            if (fileName == null)
            {
                if (fileDialog.ShowDialog() != true)
                    return;

                // The chosen folder is stored only after the dialog is confirmed; cancelling
                // leaves the stored folder unchanged.
                initialDirectory = Path.GetDirectoryName(fileDialog.FileName);
                AppConfig.SetValue("ExportViewModel.InitialDirectory", initialDirectory);
            }

            // The wait dialog exists only on the interactive path and is disposed after the
            // validation counts below.
            WaitDialog waitDialog = null;
            if (fileName == null)
                waitDialog = new WaitDialog("Datenweitergabe", "Die Weitergabe wird vorbereitet...");

            string exportFileName = fileName ?? fileDialog.FileName;

            // Any existing file at the target is deleted before validation, so an export that then
            // stops for invalid data leaves no file at that path.
            if (File.Exists(exportFileName))
                File.Delete(exportFileName);

            int numberOfInvalidStudents = students.Where(s => string.IsNullOrEmpty(s.Error) == false).Count();
            // Classes are counted once each across the selected students. Subjects on the next
            // line are counted only when some kept rating uses them, not for every selected
            // subject.
            int numberOfInvalidSchoolClasses = students.Select(s => s.SchoolClass).Distinct().Where(c => string.IsNullOrEmpty(c.Error) == false).Count();
            int numberOfInvalidSubjects = ratings.Select(r => r.Subject).Distinct().Where(s => string.IsNullOrEmpty(s.Error) == false).Count();
            int numberOfInvalidRatings = ratings.Where(r => string.IsNullOrEmpty(r.Error) == false).Count();
            int numberOfInvalidTextModules = textModules.Where(t => string.IsNullOrEmpty(t.Error) == false).Count();

            var numbersOfInvalidData = numberOfInvalidStudents + numberOfInvalidSchoolClasses + numberOfInvalidSubjects + numberOfInvalidRatings + numberOfInvalidTextModules;

            // Only the first category with errors yields a message, checked in the order classes,
            // students, subjects, ratings, text modules. For example, 2 invalid classes and 5
            // invalid students show only the classes message, although both counts add to the
            // total.
            StringBuilder changeData = new StringBuilder();
            if (numberOfInvalidSchoolClasses > 0)
                changeData.AppendFormat("Die Daten von {0} {1} sind unvollständig. Bitte rufen Sie {2} auf und geben Sie dort alle Pflichtfelder ein.", numberOfInvalidSchoolClasses, "Klassen", "die Klassenverwaltung");
            if (changeData.Length == 0 && numberOfInvalidStudents > 0)
                changeData.AppendFormat("Die Daten von {0} {1} sind unvollständig. Bitte rufen Sie {2} auf und geben Sie dort alle Pflichtfelder ein.", numberOfInvalidStudents, "Schülern", "die Schülerverwaltung");
            if (changeData.Length == 0 && numberOfInvalidSubjects > 0)
                changeData.AppendFormat("Die Daten von {0} {1} sind unvollständig. Bitte rufen Sie {2} auf und geben Sie dort alle Pflichtfelder ein.", numberOfInvalidSubjects, "Fächern", "die Fächerverwaltung");
            if (changeData.Length == 0 && numberOfInvalidRatings > 0)
                changeData.AppendFormat("Die Daten von {0} {1} sind unvollständig. Bitte rufen Sie {2} auf und geben Sie dort alle Pflichtfelder ein.", numberOfInvalidRatings, "Noten und/oder Beurteilungen", "die Zeugniseingabe");
            if (changeData.Length == 0 && numberOfInvalidTextModules > 0)
                changeData.AppendFormat("Die Daten von {0} {1} sind unvollständig. Bitte rufen Sie {2} auf und geben Sie dort alle Pflichtfelder ein.", numberOfInvalidTextModules, "Textbausteinen", "die Textbausteinverwaltung");

            if (waitDialog != null)
                waitDialog.Dispose();

            // When a file name was supplied, invalid data does not stop the export.
            if (numbersOfInvalidData > 0 && fileName == null)
            {
                Dialog.ShowInfo("Die gewählten Daten können nicht weitergegeben werden", changeData.ToString());
                return;
            }

            // Decides per property name whether it is written: "Picture" follows ExportPicture,
            // "Note" follows ExportNotes, and every other name is written. The type argument is
            // not consulted.
            Func<Type, string, bool> objectPropertiesFilter = (t, s) => s == "Picture" ? ExportPicture : s == "Note" ? ExportNotes : true;

            using (var fileStream = File.Create(exportFileName))
            {
                // The subjects passed are those found in the kept ratings, so a selected subject
                // without any rating for the selected students is left out. The last argument is
                // true only on the interactive path.
                NewDataExchange.Export(
                    fileStream,
                    students,
                    ratings.Select(r => r.Subject).Distinct().ToList(),
                    ratings,
                    textModules,
                    templates,
                    objectPropertiesFilter,
                    ExportDocumentation,
                    ExportRecord,
                    ExportReport,
                    fileName == null);
            }

            // Mail is attempted only after the file has been written. A failure shows an error and
            // returns, which skips the completion message even though the file exists.
            if (SendMail)
            {
                try
                {
                    var mail = new Mail();
                    mail.AddAttachment(exportFileName);
                    mail.SendMailPopup("Datenweitergabe für " + EntryAssembly.Product, string.Empty);
                }
                catch (Exception ex)
                {
                    Dialog.ShowError("Die E-Mail konnte nicht gesendet werden", "Die Datenweitergabe wurde erfolgreich abgeschlossen, die E-Mail konnte allerdings nicht gesendet werden. Bitte überprüfen Sie, ob ein E-Mailprogramm als Standard eingestellt ist und in diesem ein gültiges E-Mailkonto eingerichtet wurde.", ex);
                    return;
                }
            }

            if (fileName == null)
                Dialog.ShowInfo("Die Datenweitergabe ist abgeschlossen");
        }

        /// <summary>
        /// Runs as the command handler. It awaits the unlock and account calls and loads the user
        /// list, then leaves validation and sending to the callback of the account picker.
        /// </summary>
        private async void StartTeamworkExport(object parameter)
        {
            var objects = SelectionViewModel.GetSelectedBusinessObjects();
            var templates = SelectionViewModel.GetSelectedTemplates();
            var students = objects.Where(o => o is Engine.Student).Cast<Engine.Student>().ToList();
            var subjects = objects.Where(o => o is Engine.Subject).Cast<Engine.Subject>().Where(s => s.IsVisible0 == true || s.IsVisible1 == true || s.IsVisible2 == true || s.IsVisible3 == true || s.IsVisible4 == true || s.IsVisible5 == true || s.IsVisible6 == true || s.IsVisible7 == true || s.IsVisible8 == true || s.IsVisible9 == true || s.IsVisible10 == true || s.IsVisible11 == true || s.IsVisible12 == true || s.IsVisible13 == true || s.HasAnyTag || s.Title == "Versäumniszeit" || s.Title == "Unentschuldigt" || s.Title == "Verspätung").Sort().ToList();
            var textModules = objects.Where(o => o is Engine.TextModule).Cast<Engine.TextModule>().ToList();
            var ratings = Engine.Rating.Repository.Where(r => students.Contains(r.Student) && subjects.Contains(r.Subject)).ToList();

            if (subjects.Count > 0 && students.Count == 0)
            {
                Dialog.ShowInfo("Bitte markieren Sie mindestens eine Klasse bzw. einen Schüler");
                return;
            }

            // Missing settings become empty strings before they are passed to the service calls
            // and the upload.
            string schoolNumber = (string)Engine.Setting.Get("School.Number");
            schoolNumber = schoolNumber ?? string.Empty;

            string registrationKey = (string)Engine.Setting.Get("School.RegistrationKey");
            registrationKey = registrationKey ?? string.Empty;

            // Stops when the school cannot be unlocked, and again below when no account identity
            // is returned.
            if (await NoonService.UnlockSchoolAsync(schoolNumber, registrationKey) == false)
                return;

            var identity = await NoonService.LoadOrCreateAccountAsync(schoolNumber, registrationKey);
            if (identity == null)
                return;

            var noonSelectAccountsViewModel = new NoonSelectAccountsViewModel();
            var noonSelectAccountsView = new NoonSelectAccountsView();

            // Users are loaded before the picker window is shown, so its account list is filled
            // when it opens.
            await noonSelectAccountsViewModel.LoadUsers();

            // Runs when the picker closes, and only a result of true proceeds. Validation happens
            // here, after recipients were chosen, and always stops on invalid data.
            Action<bool?> callback = async (result) =>
            {
                if (result != true)
                    return;

                // Holds the unencrypted export in memory only; it is disposed when the callback
                // ends.
                using (var memoryStream = new MemoryStream())
                {
                    try
                    {
                        // Progress starts here, and the finally block ends it on every exit,
                        // including the validation stop and a failed upload.
                        MainWindow.BeginProgress("Die Weitergabe der Daten wird vorbereitet...");

                        int numberOfInvalidStudents = students.Where(s => string.IsNullOrEmpty(s.Error) == false).Count();
                        int numberOfInvalidSchoolClasses = students.Select(s => s.SchoolClass).Distinct().Where(c => string.IsNullOrEmpty(c.Error) == false).Count();
                        int numberOfInvalidSubjects = ratings.Select(r => r.Subject).Distinct().Where(s => string.IsNullOrEmpty(s.Error) == false).Count();
                        int numberOfInvalidRatings = ratings.Where(r => string.IsNullOrEmpty(r.Error) == false).Count();
                        int numberOfInvalidTextModules = textModules.Where(t => string.IsNullOrEmpty(t.Error) == false).Count();

                        var numbersOfInvalidData = numberOfInvalidStudents + numberOfInvalidSchoolClasses + numberOfInvalidSubjects + numberOfInvalidRatings + numberOfInvalidTextModules;

                        StringBuilder changeData = new StringBuilder();
                        if (numberOfInvalidSchoolClasses > 0)
                            changeData.AppendFormat("Die Daten von {0} {1} sind unvollständig. Bitte rufen Sie {2} auf und geben Sie dort alle Pflichtfelder ein.", numberOfInvalidSchoolClasses, "Klassen", "die Klassenverwaltung");
                        if (changeData.Length == 0 && numberOfInvalidStudents > 0)
                            changeData.AppendFormat("Die Daten von {0} {1} sind unvollständig. Bitte rufen Sie {2} auf und geben Sie dort alle Pflichtfelder ein.", numberOfInvalidStudents, "Schülern", "die Schülerverwaltung");
                        if (changeData.Length == 0 && numberOfInvalidSubjects > 0)
                            changeData.AppendFormat("Die Daten von {0} {1} sind unvollständig. Bitte rufen Sie {2} auf und geben Sie dort alle Pflichtfelder ein.", numberOfInvalidSubjects, "Fächern", "die Fächerverwaltung");
                        if (changeData.Length == 0 && numberOfInvalidRatings > 0)
                            changeData.AppendFormat("Die Daten von {0} {1} sind unvollständig. Bitte rufen Sie {2} auf und geben Sie dort alle Pflichtfelder ein.", numberOfInvalidRatings, "Noten und/oder Beurteilungen", "die Zeugniseingabe");
                        if (changeData.Length == 0 && numberOfInvalidTextModules > 0)
                            changeData.AppendFormat("Die Daten von {0} {1} sind unvollständig. Bitte rufen Sie {2} auf und geben Sie dort alle Pflichtfelder ein.", numberOfInvalidTextModules, "Textbausteinen", "die Textbausteinverwaltung");

                        if (numbersOfInvalidData > 0)
                        {
                            Dialog.ShowInfo("Die gewählten Daten können nicht weitergegeben werden", changeData.ToString());
                            return;
                        }

                        Func<Type, string, bool> objectPropertiesFilter = (t, s) => s == "Picture" ? ExportPicture : s == "Note" ? ExportNotes : true;

                        // Passes true as the last argument, the same value the interactive file
                        // path uses.
                        NewDataExchange.Export(
                            memoryStream,
                            students,
                            ratings.Select(r => r.Subject).Distinct().ToList(),
                            ratings,
                            textModules,
                            templates,
                            objectPropertiesFilter,
                            ExportDocumentation,
                            ExportRecord,
                            ExportReport,
                            true);

                        // The sender's public blob accompanies the upload together with the
                        // per-recipient keys.
                        var publicBlob = identity.GetPublicBlob();

                        MainWindow.BeginProgress("Die Daten werden gesendet...", 100);

                        // Writes to the temp folder under a name made of a new GUID in "N" format
                        // (32 hex digits, no hyphens) plus .ttgexp.
                        string fileName = Path.Combine(Folder.Temp, $"{Guid.NewGuid().ToString("N")}{".ttgexp"}");
                        if (File.Exists(fileName))
                            File.Delete(fileName);

                        var fileContent = memoryStream.ToArray();
                        // The export is encrypted once with a fresh session key, and only the
                        // ciphertext is written to disk.
                        var sessionKey = Cipher.GenerateSessionKey();
                        fileContent = Cipher.AesEncrypt(fileContent, sessionKey);

                        File.WriteAllBytes(fileName, fileContent);

                        // Keyed by each recipient's public key array. Byte arrays compare by
                        // reference, so keys are told apart by instance rather than by content.
                        var accountIdentities = new Dictionary<byte[], byte[]>();

                        var receipients = new StringBuilder();
                        receipients.Append("Empfänger:");

                        // For each selected account, the session key is encrypted with that
                        // account's public key, so each recipient can recover it. The account's
                        // Key is added as a bullet line to the summary shown at the end.
                        foreach (var account in noonSelectAccountsViewModel.Accounts)
                        {
                            if (account.IsSelected)
                            {
                                var receipient = account.Object;
                                var publicKey = receipient.Value;
                                var initialSessionKey = new NoonPublicIdentity(publicKey).Encrypt(sessionKey);

                                accountIdentities.Add(publicKey, initialSessionKey);
                                receipients.Append($"\n• {account.Object.Key}");
                            }
                        }

                        var noonServer = new NoonServer();
                        // Upload progress values are routed through ShowUploadProgress.
                        var response = await noonServer.UploadFileAsync(schoolNumber, registrationKey, publicBlob, accountIdentities, fileName, new Progress<int>(ShowUploadProgress));

                        // A non-success code is passed to NoonService.HandleFailure. A success
                        // code whose Result is false ends without showing the recipient summary.
                        if (response.Code != NoonServerResponseCode.Success)
                        {
                            NoonService.HandleFailure(response);
                            return;
                        }

                        if (!response.Result)
                            return;

                        Dialog.ShowInfo("Die Weitergabe der Daten ist abgeschlossen", receipients.ToString());
                    }
                    finally
                    {
                        MainWindow.EndProgress();
                    }
                }
            };

            // The picker offers "Senden" and "Nicht senden". ShowModal opens it, and its result
            // arrives in the callback above.
            var childWindow = new ChildWindow(noonSelectAccountsViewModel, noonSelectAccountsView, "Senden", "Nicht senden", callback);
            childWindow.ShowModal();
        }

        /// <summary>
        /// Runs the progress update on the main window's dispatcher with Invoke, which blocks the
        /// caller until the UI thread has applied the value.
        /// </summary>
        private static void ShowUploadProgress(int value)
        {
            MainWindow.Instance.Dispatcher.Invoke(() => MainWindow.SetProgressValue(value));
        }

        #endregion Methods

        #region Fields

        /// <summary>
        /// Backing fields for the export toggles. Both export paths read them when serializing.
        /// </summary>
        private bool sendMail;
        private bool exportPicture;
        private bool exportNotes;
        private bool exportDocumentation;
        private bool exportRecord;
        private bool exportReport;

        private ICommand closeCommand;
        private ICommand startExportCommand;
        private ICommand startTeamworkExportCommand;

        /// <summary>
        /// Backing field for SelectionViewModel; the constructor and Load replace it.
        /// </summary>
        private SelectionViewModel selectionViewModel;

        #endregion
    }
}
