/*
 * Backs a rich-text editor for one student's documentation or records, without holding the editor
 * control itself. It raises the Request* events, and the view handles them to read or replace the
 * RTF, insert text or RTF, and get or set the modified flag; when no get or set handler is
 * attached, RTF is kept in a private string instead. Files are stored as UTF-8 RTF that is
 * compressed and then AES-encrypted with either a caller-supplied password or a built-in default
 * one, and loading reverses those steps. Templates are opened in a headless
 * RichEditDocumentServer, bracketed placeholders are replaced with student data, and the result is
 * either handed to the view or appended to the file of every student in the class. Commands expose
 * template, text module, picture, student picture and HTML report insertion, saving, and a PDF
 * print preview.
 */
using DevExpress.XtraRichEdit;
using Microsoft.Win32;
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.BusinessLogicLayer.VirtualModels;
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.Dialogs.ViewModels;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.Network;
using Jalbebex.Ttg.Engine.Security;
using Jalbebex.Ttg.Engine.Threading;
using Jalbebex.Ttg.Engine.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Input;
using System.Windows.Threading;
using DevExpress.Office;
using DevExpress.Xpf.RichEdit;
using DevExpress.XtraRichEdit.API.Native;
using Jalbebex.Ttg.Dialogs.Views;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.Text.Resources;
using Jalbebex.Ttg.Views;
using Formatting = System.Xml.Formatting;

namespace Jalbebex.Ttg.ViewModels
{
    /// <summary>
    /// Implements IPersistent only loosely: Load just asks the view to reload its dictionaries, and
    /// Save always reports success without writing anything.
    /// </summary>
    public sealed class EditorViewModel : ViewModelBase, IPersistent
    {
        /// <summary>
        /// Fallback store for RtfText, used only while no RequestGetRtfText or RequestSetRtfText
        /// handler is attached, so text set without a view can still be read back.
        /// </summary>
        private string currentRtfText;
        /// <summary>
        /// Student whose document is open; the Can* predicates, the per-student file paths and
        /// field replacement all read it.
        /// </summary>
        private Student currentStudent;
        /// <summary>
        /// Becomes true once a student is assigned or a file is loaded; SaveToFile and
        /// SaveToEncryptedFile write nothing while it is false.
        /// </summary>
        private bool isEnabled;
        private ICommand saveCommand;
        private ICommand insertTemplateCommand;
        private ICommand insertTextModuleCommand;
        private ICommand printPreviewCommand;
        private ICommand insertPictureCommand;
        private ICommand insertStudentPictureCommand;
        private bool allowInsertTemplate;
        private bool allowInsertReport;
        private bool isDocumentation;
        /// <summary>
        /// Null means the setting has not yet been read from AppConfig; the getter fills it on
        /// first access.
        /// </summary>
        private bool? isXEnabled;
        private bool showDocumentationDemoHint;
        private bool showRecordDemoHint;
        /// <summary>
        /// The demo hints follow from the two flags: documentation and not registered shows only
        /// ShowDocumentationDemoHint, records and not registered shows only ShowRecordDemoHint, and
        /// a registered install shows neither. isDocumentation also picks which path helper
        /// (DocumentationViewModel or RecordViewModel) locates student files.
        /// </summary>
        public EditorViewModel(string helpId, bool allowInsertTemplate, bool allowInsertReport, bool isDocumentation, bool isRegistred)
        {
            HelpId = helpId;
            AllowInsertTemplate = allowInsertTemplate;
            AllowInsertReport = allowInsertReport;
            this.isDocumentation = isDocumentation;
            ShowDocumentationDemoHint = this.isDocumentation && !isRegistred;
            ShowRecordDemoHint = !this.isDocumentation && !isRegistred;
        }

        /// <summary>
        /// The view is expected to handle these; a RequestGetRtfText handler has to fill
        /// args.RichEditControl, because RaiseRequestGetRtfText reads RtfText from it directly.
        /// </summary>
        public event EventHandler<GetRtfTextEventArgs> RequestGetRtfText;
        public event EventHandler<SetRtfTextEventArgs> RequestSetRtfText;
        public event EventHandler<InsertTextEventArgs> RequestInsertText;
        public event EventHandler<InsertRtfTextEventArgs> RequestInsertRtfText;
        public event EventHandler<InsertRtfFileEventArgs> RequestInsertRtfFile;
        public event EventHandler RequestSaveFile;
        /// <summary>
        /// A handler reports the editor's modified flag through args.Modified; the Set variant
        /// passes the desired flag the other way.
        /// </summary>
        public event EventHandler<ModifiedStateEventArgs> RequestGetModifiedState;
        public event EventHandler<ModifiedStateEventArgs> RequestSetModifiedState;
        public event EventHandler RequestReloadDictionaries;

        public Student CurrentStudent
        {
            get { return currentStudent; }
            set
            {
                // Only a different student counts as a change, and any change, including to null,
                // enables the editor.
                if (currentStudent != value)
                {
                    currentStudent = value;
                    IsEnabled = true;
                    RaisePropertyChanged(nameof(CurrentStudent));
                }
            }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    RaisePropertyChanged(nameof(IsEnabled));
                }
            }
        }

        public bool IsXEnabled
        {
            get
            {
                // The value is stored under the key "EditorViewModel.IsXEnabled"; a missing or
                // null entry yields false.
                if (!isXEnabled.HasValue)
                    isXEnabled = (bool?)AppConfig.GetValue($"{nameof(EditorViewModel)}.{nameof(IsXEnabled)}") ?? false;

                return isXEnabled.Value;
            }
            set
            {
                // While the cached value is still null, the comparison is true and the assignment
                // always goes through and is persisted.
                if (isXEnabled != value)
                {
                    isXEnabled = value;

                    if (!isXEnabled.HasValue)
                    {
                        isXEnabled = false;
                        AppConfig.RemoveKey($"{nameof(EditorViewModel)}.{nameof(IsXEnabled)}");
                    }
                    else
                        AppConfig.SetValue($"{nameof(EditorViewModel)}.{nameof(IsXEnabled)}", isXEnabled);

                    RaisePropertyChanged(nameof(IsXEnabled));
                }
            }
        }

        public bool ShowDocumentationDemoHint
        {
            get { return showDocumentationDemoHint; }
            set
            {
                if (showDocumentationDemoHint != value)
                {
                    showDocumentationDemoHint = value;
                    RaisePropertyChanged(nameof(ShowDocumentationDemoHint));
                }
            }
        }

        public bool ShowRecordDemoHint
        {
            get { return showRecordDemoHint; }
            set
            {
                if (showRecordDemoHint != value)
                {
                    showRecordDemoHint = value;
                    RaisePropertyChanged(nameof(ShowRecordDemoHint));
                }
            }
        }

        /// <summary>
        /// Commands are created on first access and cached, so bindings always see the same
        /// instance and its can-execute predicate.
        /// </summary>
        public ICommand InsertTemplateCommand { get { return insertTemplateCommand ?? (insertTemplateCommand = new RelayCommand(InsertTemplate, CanInsertTemplate)); } }
        public ICommand InsertTextModuleCommand { get { return insertTextModuleCommand ?? (insertTextModuleCommand = new RelayCommand(InsertTextModule, CanInsertTextModule)); } }
        public ICommand InsertPictureCommand { get { return insertPictureCommand ?? (insertPictureCommand = new RelayCommand(InsertPicture, CanInsertPicture)); } }
        public ICommand InsertStudentPictureCommand { get { return insertStudentPictureCommand ?? (insertStudentPictureCommand = new RelayCommand(InsertStudentPicture, CanInsertStudentPicture)); } }
        /// <summary>
        /// No can-execute predicate is passed here; InsertHtmlReport itself returns early when no
        /// student is selected.
        /// </summary>
        public ICommand InsertHtmlReportCommand { get { return CreateOrGetCommand(InsertHtmlReport, null, nameof(InsertHtmlReportCommand)); } }

        public bool AllowInsertTemplate
        {
            get { return allowInsertTemplate; }
            set
            {
                if (allowInsertTemplate != value)
                {
                    allowInsertTemplate = value;
                    RaisePropertyChanged(nameof(AllowInsertTemplate));
                }
            }
        }

        public bool AllowInsertReport
        {
            get { return allowInsertReport; }
            set
            {
                if (allowInsertReport != value)
                {
                    allowInsertReport = value;
                    RaisePropertyChanged(nameof(AllowInsertReport));
                }
            }
        }

        /// <summary>
        /// Reading goes through the view, or through the fallback field when no view is attached; a
        /// null value is stored as an empty string.
        /// </summary>
        public string RtfText
        {
            get { return RaiseRequestGetRtfText(); }
            set
            {
                var text = value ?? string.Empty;

                RaiseRequestSetRtfText(text);
            }
        }

        /// <summary>
        /// The flag lives in the view: without a RequestGetModifiedState handler it always reads
        /// false. The setter raises PropertyChanged even when the value is unchanged.
        /// </summary>
        public bool HasChanged
        {
            get { return RaiseRequestGetModifiedState(); }
            set
            {
                RaiseRequestSetModifiedState(value);
                RaisePropertyChanged(nameof(HasChanged));
            }
        }

        public ICommand SaveCommand
        {
            // Save is only executable while the view reports unsaved changes; executing it raises
            // RequestSaveFile and then clears the modified flag.
            get { return saveCommand ?? (saveCommand = new RelayCommand(RaiseRequestSaveFile, p => HasChanged)); }
        }

        /// <summary>
        /// No predicate is given; PrintPreview silently ignores any parameter that is not a
        /// RichEditControl.
        /// </summary>
        public ICommand PrintPreviewCommand
        {
            get { return printPreviewCommand ?? (printPreviewCommand = new RelayCommand(PrintPreview)); }
        }

        /// <summary>
        /// Renders RTF into a headless document server and writes a PDF; File.Create overwrites an
        /// existing file at the path.
        /// </summary>
        public static void ExportToPdf(string path, string rtfText)
        {
            using (var server = new RichEditDocumentServer())
            {
                server.Document.RtfText = rtfText;
                using (var stream = File.Create(path))
                    server.ExportToPdf(stream);
            }
        }

        /// <summary>
        /// Same as ExportToPdf but saves OpenXml (DOCX) instead of PDF.
        /// </summary>
        public static void ExportToDocx(string path, string rtfText)
        {
            using (var server = new RichEditDocumentServer())
            {
                server.Document.RtfText = rtfText;
                using (var stream = File.Create(path))
                    server.SaveDocument(stream, DocumentFormat.OpenXml);
            }
        }

        private void PrintPreview(object parameter)
        {
            if (parameter is RichEditControl)
            {
                var richEdit = (RichEditControl)parameter;
                // The RTF is copied out of the control before the job is built, so the job works
                // only on a string and its own server.
                var rtfText = richEdit.RtfText;

                var job = new PrimaryJob<bool>(() =>
                {
                    using (var server = new RichEditDocumentServer())
                    {
                        server.Document.RtfText = rtfText;
                        // A fresh 32-hex-digit name per preview means a PDF still open in a viewer
                        // from an earlier preview does not block the new one.
                        var guid = Guid.NewGuid().ToString("N");
                        var path = Path.Combine(Folder.Temp, guid + ".pdf");

                        try
                        {
                            // The inner handler catches any failure while writing the PDF (for
                            // example a locked file); the outer one catches only the
                            // Win32Exception that Process.Start throws when no viewer can be
                            // launched. Both show an error and return false.
                            try
                            {
                                var directory = Path.GetDirectoryName(path);
                                if (!Directory.Exists(directory))
                                    Directory.CreateDirectory(directory);

                                using (var stream = File.Create(path))
                                    server.ExportToPdf(stream);
                            }
                            catch (Exception ex)
                            {
                                Dialog.ShowError("Die Druckvorschau konnte nicht erstellt werden", "Möglicherweise befindet sich die PDF-Datei noch im Zugriff durch ein anderes Programm. Bitte versuchen Sie es erneut.", ex, true, false);
                                return false;
                            }

                            // Shell execution opens the PDF with whatever application is
                            // associated with the extension.
                            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
                            return true;
                        }
                        catch (Win32Exception ex)
                        {
                            Dialog.ShowError("Der PDF-Viewer konnte nicht aufgerufen werden", "Bitte stellen Sie sicher, dass ein Programm zur Anzeige von PDF-Dateien installiert ist und dass dieses funktioniert. Versuchen Sie es anschließend erneut.", ex, true, false);
                            return false;
                        }
                    }
                });

                job.Execute("Die Druckvorschau wird erstellt...");
            }
        }

        /// <summary>
        /// Reads the file, decrypts it, decompresses it, decodes UTF-8 and pushes the text into the
        /// editor. The modified flag is cleared after the text is set, so loading does not leave
        /// the document looking edited.
        /// </summary>
        public void LoadFromEncryptedFile(string path, SecureString password = null)
        {
            var encryptedData = File.ReadAllBytes(path);
            // The editor is enabled before decryption, so it stays enabled even if decryption
            // throws.
            IsEnabled = true;

            SecureString defaultPassword = null;
            // A default password is created only when the caller passes none, and only that
            // default one is disposed here; a caller's password stays owned by the caller.
            if (password == null)
                defaultPassword = GetDefaultPassword();

            var decryptedData = Cipher.DecryptData<AesManaged>(encryptedData, password ?? defaultPassword);

            byte[] rtfBytes;
            try
            {
                // An InvalidDataException from decompression is taken to mean the data was stored
                // uncompressed: it is logged and the decrypted bytes are used as the RTF directly.
                rtfBytes = Transmitter.DecompressByteArray(decryptedData);
            }
            catch (InvalidDataException ex)
            {
                Event.LogException(ex, true);
                rtfBytes = decryptedData;
            }

            defaultPassword?.Dispose();

            var rtfText = Encoding.UTF8.GetString(rtfBytes);

            RtfText = rtfText;
            HasChanged = false;
        }

        /// <summary>
        /// Same decryption pipeline as LoadFromEncryptedFile but touches no view state and returns
        /// the text, which lets InsertFileForAllStudents read other students' files.
        /// </summary>
        public static string LoadFromEncryptedFileWithoutUi(string path, SecureString password = null)
        {
            var encryptedData = File.ReadAllBytes(path);

            SecureString defaultPassword = null;
            if (password == null)
                defaultPassword = GetDefaultPassword();

            var decryptedData = Cipher.DecryptData<AesManaged>(encryptedData, password ?? defaultPassword);

            byte[] rtfBytes;
            try
            {
                rtfBytes = Transmitter.DecompressByteArray(decryptedData);
            }
            catch (InvalidDataException ex)
            {
                Event.LogException(ex, true);
                rtfBytes = decryptedData;
            }

            defaultPassword?.Dispose();

            return Encoding.UTF8.GetString(rtfBytes);
        }

        /// <summary>
        /// Reads plain, unencrypted RTF text and clears the modified flag after setting it.
        /// </summary>
        public void LoadFromFile(string path)
        {
            var rtfText = File.ReadAllText(path);
            IsEnabled = true;

            RtfText = rtfText;
            HasChanged = false;
        }

        /// <summary>
        /// Reverse of LoadFromEncryptedFile: UTF-8 bytes, then compression, then AES encryption,
        /// then the file is overwritten.
        /// </summary>
        public bool SaveToEncryptedFile(string path, SecureString password = null)
        {
            // A disabled editor writes nothing but still returns true, so the result does not tell
            // whether a file was written.
            if (!IsEnabled)
                return true;

            var rtfText = RtfText;

            SecureString defaultPassword = null;
            if (password == null)
                defaultPassword = GetDefaultPassword();

            var rtfBytes = Encoding.UTF8.GetBytes(rtfText);
            var compressedData = Transmitter.CompressByteArray(rtfBytes);
            var encryptedData = Cipher.EncryptData<AesManaged>(compressedData, password ?? defaultPassword);

            defaultPassword?.Dispose();

            File.WriteAllBytes(path, encryptedData);
            return true;
        }

        /// <summary>
        /// Static counterpart taking the RTF as an argument; the IsEnabled check does not apply.
        /// </summary>
        public static bool SaveToEncryptedFileWithoutUi(string path, string rtfText, SecureString password = null)
        {
            SecureString defaultPassword = null;
            if (password == null)
                defaultPassword = GetDefaultPassword();

            var rtfBytes = Encoding.UTF8.GetBytes(rtfText);
            var compressedData = Transmitter.CompressByteArray(rtfBytes);
            var encryptedData = Cipher.EncryptData<AesManaged>(compressedData, password ?? defaultPassword);

            defaultPassword?.Dispose();

            File.WriteAllBytes(path, encryptedData);
            return true;
        }

        /// <summary>
        /// Writes unencrypted RTF; returns without writing while the editor is disabled.
        /// </summary>
        public void SaveToFile(string path)
        {
            if (!IsEnabled)
                return;

            var rtfText = RtfText;
            File.WriteAllText(path, rtfText);
        }

        public void InsertText(string text, bool onNewPage = false)
        {
            // Null text is checked before the view is asked; without a RequestInsertText handler
            // the text is dropped.
            Release.Validate<ArgumentNullException>(text != null);
            RaiseRequestInsertText(text, onNewPage);
        }

        /// <summary>
        /// Has two paths. If the user chooses to insert for all students, the template is appended
        /// to every student's file in the class. Otherwise it is loaded in a server, its
        /// placeholders are filled from student and then from fields, and the resulting RTF bytes
        /// are handed to the view for insertion.
        /// </summary>
        public void InsertFile(string path, StudentData student = null, bool onNewPage = false, bool showQuestion = true, IDictionary<string, string> fields = null)
        {
            Release.Require<FileNotFoundException>(File.Exists(path));

            if (showQuestion && Dialog.ShowQuestion("Möchten Sie die Vorlage für alle Schüler der Klasse einfügen?", "Die gewählte Vorlage wird für alle Schüler der Klasse angehängt, bereits vorhandener Inhalt wird dabei nicht überschrieben.", "Ja, für alle", "Nein, nicht für alle"))
            {
                using (new WaitDialog("Die Vorlage wird für alle Schüler der Klasse eingefügt..."))
                {
                    // The path helper matches the kind of document this editor holds.
                    var pathToStudent = isDocumentation ? DocumentationViewModel.GetDocumentationPath(CurrentStudent) : RecordViewModel.GetRecordsPath(CurrentStudent);
                    // The current editor content is saved first because InsertFileForAllStudents
                    // reads every student's file from disk, including this one, and reloads it at
                    // the end; without this step unsaved edits would be overwritten.
                    SaveToEncryptedFile(pathToStudent);
                    InsertFileForAllStudents(path, CurrentStudent.SchoolClass);
                }
            }
            else
            {
                using (var server = new RichEditDocumentServer())
                {
                    server.Unit = DocumentUnit.Millimeter;

                    server.LoadDocument(path, DocumentFormat.Rtf);

                    // Student values are replaced before the dictionary, so a placeholder filled
                    // from student data is already gone when the dictionary entries are applied.
                    if (student != null)
                        ReplaceFields(server, student);

                    if (fields != null)
                        ReplaceFields(server, fields);

                    var stream = new MemoryStream();
                    server.SaveDocument(stream, DocumentFormat.Rtf);
                    RaiseRequestInsertRtfFile(stream.ToArray(), onNewPage);
                }
            }
        }

        /// <summary>
        /// Appends the template, filled in separately for each student, as a new part of every
        /// student's encrypted file in the class, then reloads the current student's file into the
        /// editor.
        /// </summary>
        public void InsertFileForAllStudents(string path, SchoolClass schoolClass)
        {
            using (var server = new RichEditDocumentServer())
            {
                server.Unit = DocumentUnit.Millimeter;

                // The filter uses SchoolClass.Equals, so the current student is included along
                // with all classmates.
                foreach (var student in Student.Repository.Where(s => s.SchoolClass.Equals(schoolClass)))
                {
                    var pathToStudent = isDocumentation ? DocumentationViewModel.GetDocumentationPath(student) : RecordViewModel.GetRecordsPath(student);

                    // The template is reloaded for each student because ReplaceFields edits the
                    // loaded document in place; reusing it would carry over the previous student's
                    // values.
                    server.LoadDocument(path, DocumentFormat.Rtf);
                    ReplaceFields(server, new StudentData(student));

                    using (var serverForStudent = new RichEditDocumentServer())
                    {
                        serverForStudent.Unit = DocumentUnit.Millimeter;

                        // A student without a file starts from an empty document.
                        if (File.Exists(pathToStudent))
                        {
                            var studentRtfText = LoadFromEncryptedFileWithoutUi(pathToStudent);
                            serverForStudent.Document.RtfText = studentRtfText;
                        }
                        else
                            serverForStudent.Document.RtfText = string.Empty;

                        // An empty document still has its final paragraph mark, so a length of 1
                        // means empty; only a non-empty document gets a new section before the
                        // template.
                        if (serverForStudent.Document.Range.Length > 1)
                            serverForStudent.Document.AppendSection();

                        // The last section, either the newly appended one or the only one, takes
                        // the paper size and orientation of the template's first section, so a
                        // landscape template stays landscape after portrait content.
                        serverForStudent.Document.Sections[serverForStudent.Document.Sections.Count - 1].Page.PaperKind = server.Document.Sections[0].Page.PaperKind;
                        serverForStudent.Document.Sections[serverForStudent.Document.Sections.Count - 1].Page.Landscape = server.Document.Sections[0].Page.Landscape;
                        // The filled template is appended with its own formatting kept, and the
                        // result is written back with the default password.
                        serverForStudent.Document.AppendRtfText(server.RtfText, InsertOptions.KeepSourceFormatting);
                        SaveToEncryptedFileWithoutUi(pathToStudent, serverForStudent.Document.RtfText);
                    }
                }
            }

            // Reloading the current student's file shows the appended template in the editor and
            // clears the modified flag.
            var path2 = isDocumentation ? DocumentationViewModel.GetDocumentationPath(CurrentStudent) : RecordViewModel.GetRecordsPath(CurrentStudent);
            LoadFromEncryptedFile(path2);
        }

        /// <summary>
        /// Fills bracketed placeholders from a student's dynamic members. Each placeholder is the
        /// member's display name in brackets, so a member shown as "Name" replaces "[Name]". Null
        /// values, byte arrays and images are skipped. A DateTime becomes a short time when the
        /// placeholder contains the lowercase text "zeit" and a short date otherwise. A decimal
        /// gets two fixed decimals, so 3.5 becomes "3.50" with the current culture's separator.
        /// Anything else uses ToString, and replacement is case-sensitive.
        /// </summary>
        private static void ReplaceFields(RichEditDocumentServer server, StudentData student)
        {
            var propertyNames = student.GetDynamicMemberNames();
            // A one-element collection is built only to look up field display names.
            var dataHelper = new StudentDataCollection(new[] { student });

            foreach (var propertyName in propertyNames)
            {
                var propertyNameForSearch = "[" + dataHelper.GetFieldDisplayName(new[] { propertyName }) + "]";
                var propertyValue = student[propertyName];

                if (propertyValue == null || propertyValue.GetType() == typeof(byte[]) || propertyValue is Image)
                    continue;

                string text = null;
                if (propertyValue is DateTime)
                    text = propertyNameForSearch.Contains("zeit") ? ((DateTime)propertyValue).ToShortTimeString() : ((DateTime)propertyValue).ToShortDateString();

                if (propertyValue is decimal)
                    text = ((decimal)propertyValue).ToString("F2");

                if (text == null)
                    text = propertyValue.ToString();

                server.Document.ReplaceAll(propertyNameForSearch, text, SearchOptions.CaseSensitive);
            }
        }

        /// <summary>
        /// Fills placeholders from a dictionary, using each key verbatim: the key "Datum" replaces
        /// "[Datum]". Because every value here is a string, null values are skipped and every other
        /// value is inserted as it is.
        /// </summary>
        public static void ReplaceFields(RichEditDocumentServer server, IDictionary<string, string> fields)
        {
            foreach (var field in fields)
            {
                var propertyNameForSearch = "[" + field.Key + "]";
                object propertyValue = field.Value;

                if (propertyValue == null || propertyValue.GetType() == typeof(byte[]) || propertyValue is Image)
                    continue;

                string text = null;
                if (propertyValue is DateTime)
                    text = propertyNameForSearch.Contains("zeit") ? ((DateTime)propertyValue).ToShortTimeString() : ((DateTime)propertyValue).ToShortDateString();

                if (propertyValue is decimal)
                    text = ((decimal)propertyValue).ToString("F2");

                if (text == null)
                    text = propertyValue.ToString();

                server.Document.ReplaceAll(propertyNameForSearch, text, SearchOptions.CaseSensitive);
            }
        }

        /// <summary>
        /// Builds a new SecureString on each call from a numeric passcode, a space and text decoded
        /// as UTF-8 from an embedded Base64 string. Every call yields the same characters, so files
        /// saved with the default can be read with the default. The caller owns the result and must
        /// dispose it, as the load and save methods do.
        /// </summary>
        public static SecureString GetDefaultPassword()
        {
            var passcode = Convert.ToInt32(0m);
            var password = passcode + " " + Encoding.UTF8.GetString(Convert.FromBase64String("cGptQ5Xhv0pwRCW="));

            var secureString = new SecureString();
            foreach (var ch in password)
                secureString.AppendChar(ch);

            return secureString;
        }

        /// <summary>
        /// With a handler attached, the text comes from the control the handler supplies; without
        /// one, it comes from the fallback field, or is empty if nothing was set.
        /// </summary>
        private string RaiseRequestGetRtfText()
        {
            var handler = RequestGetRtfText;
            if (handler != null)
            {
                var args = new GetRtfTextEventArgs();
                handler(this, args);
                return args.RichEditControl.RtfText;
            }

            return currentRtfText ?? string.Empty;
        }

        /// <summary>
        /// With a handler attached, the fallback field is left untouched; it is updated only when
        /// no view is listening.
        /// </summary>
        private void RaiseRequestSetRtfText(string rtfText)
        {
            var handler = RequestSetRtfText;
            if (handler != null)
            {
                var args = new SetRtfTextEventArgs(rtfText);
                handler(this, args);
            }
            else
                currentRtfText = rtfText;
        }

        /// <summary>
        /// Without a handler the request is ignored.
        /// </summary>
        private void RaiseRequestInsertText(string text, bool onNewPage)
        {
            var handler = RequestInsertText;
            if (handler != null)
            {
                var args = new InsertTextEventArgs(text, onNewPage);
                handler(this, args);
            }
        }

        /// <summary>
        /// Raises RequestInsertRtfText with the RTF and page flag; nothing happens without a
        /// handler.
        /// </summary>
        private void RaiseRequestInsertRtfText(string rtfText, bool onNewPage)
        {
            var handler = RequestInsertRtfText;
            if (handler != null)
            {
                var args = new InsertRtfTextEventArgs(rtfText, onNewPage);
                handler(this, args);
            }
        }

        /// <summary>
        /// The modified flag is cleared even when no handler performed the save.
        /// </summary>
        private void RaiseRequestSaveFile(object parameter)
        {
            var handler = RequestSaveFile;
            if (handler != null)
            {
                var args = new EventArgs();
                handler(this, args);
            }

            HasChanged = false;
        }

        /// <summary>
        /// Passes the serialized RTF bytes to the view for insertion; without a handler they are
        /// discarded.
        /// </summary>
        private void RaiseRequestInsertRtfFile(byte[] content, bool onNewPage)
        {
            var handler = RequestInsertRtfFile;
            if (handler != null)
            {
                var args = new InsertRtfFileEventArgs(content, onNewPage);
                handler(this, args);
            }
        }

        /// <summary>
        /// Without a handler this reports "not modified", which also keeps SaveCommand disabled.
        /// </summary>
        private bool RaiseRequestGetModifiedState()
        {
            var handler = RequestGetModifiedState;
            if (handler != null)
            {
                var args = new ModifiedStateEventArgs();
                handler(this, args);
                return args.Modified;
            }

            return false;
        }

        /// <summary>
        /// Without a handler the new flag is discarded.
        /// </summary>
        private void RaiseRequestSetModifiedState(bool modified)
        {
            var handler = RequestSetModifiedState;
            if (handler != null)
            {
                var args = new ModifiedStateEventArgs() { Modified = modified };
                handler(this, args);
            }
        }

        private void RaiseRequestReloadDictionaries()
        {
            RequestReloadDictionaries?.Invoke(this, EventArgs.Empty);
        }

        #region IPersistent interface

        /// <summary>
        /// Always succeeds; its only effect is asking the view to reload its dictionaries.
        /// </summary>
        public bool Load()
        {
            RaiseRequestReloadDictionaries();
            return true;
        }

        /// <summary>
        /// Writes nothing and always reports success.
        /// </summary>
        public bool Save()
        {
            return true;
        }

        private void SaveFile(object parameter)
        {
            Save();
        }

        /// <summary>
        /// True only when a student is selected and the view reports unsaved changes.
        /// </summary>
        private bool CanSaveFile(object parameter)
        {
            return CurrentStudent != null && HasChanged;
        }

        #endregion IPersistent interface

        /// <summary>
        /// Lets the user compose templates from the dynamic documentation template folder (.rtf
        /// only) and inserts each chosen one in order through InsertFile with the current student's
        /// data. InsertFile may ask about inserting for all students once per template.
        /// </summary>
        private void InsertTemplate(object parameter)
        {
            var templateSelectionViewModel = new TemplateSelectionViewModel(Folder.DynamicDocumentationTemplates, ".rtf");
            var view = new Views.TemplateSelectionView() { DataContext = templateSelectionViewModel };

            Action<bool?> fn = delegate (bool? result)
            {
                if (result == true)
                {
                    foreach (var template in templateSelectionViewModel.ComposedTemplates)
                    {
                        // Every template except one named exactly "Notenblock" starts on a new
                        // page; the comparison is case-sensitive.
                        var onNewPage = template.Name != "Notenblock";
                        InsertFile(template.Path, new StudentData(CurrentStudent), onNewPage);
                    }
                }
            };

            // The callback acts only on a true result; cancelling or closing the window inserts
            // nothing.
            var dialog = new ChildWindow(templateSelectionViewModel, view, "Einfügen", Jalbebex.Ttg.Text.Resources.Strings.Cancel, fn);
            dialog.ShowModal();
        }

        private bool CanInsertTemplate(object parameter)
        {
            return CurrentStudent != null;
        }

        /// <summary>
        /// Inserts the chosen text module, evaluated for the current student, at the editor.
        /// </summary>
        private void InsertTextModule(object parameter)
        {
            var textModuleSelectionViewModel = new TextModuleSelectionViewModel();
            var view = new TextModuleSelectionView();

            Action<bool?> fn = delegate (bool? result)
            {
                if (result == true)
                {
                    var textModule = textModuleSelectionViewModel.CurrentTextModule;

                    if (textModule != null)
                    {
                        var text = textModule.Evaluate(CurrentStudent, true);
                        InsertText(text);

                        // Only modules with none of the five colour marks that are also not
                        // favourites are added to the recently used list.
                        if (!textModule.IsYellow && !textModule.IsGreen && !textModule.IsBlue && !textModule.IsViolet && !textModule.IsRed && textModule.IsFavorite == false)
                            RecentlyUsed.AddTextModule(textModule);
                    }
                }
            };

            var dialog = new ChildWindow(textModuleSelectionViewModel, view, "Einfügen", Jalbebex.Ttg.Text.Resources.Strings.Cancel, fn);
            dialog.ShowModal();
        }

        private bool CanInsertTextModule(object parameter)
        {
            return CurrentStudent != null;
        }

        /// <summary>
        /// The parameter must be a RichEditControl; CanInsertPicture checks that before the command
        /// runs. The chosen image is first re-encoded as JPEG, and if that exceeds 500000 bytes it
        /// is re-encoded at quality 75, then 50, then 25 until it fits. For example, a 900000-byte
        /// JPEG that shrinks to 400000 bytes at 75 stops the loop at once and the compressed
        /// version is inserted.
        /// </summary>
        private void InsertPicture(object parameter)
        {
            var richEdit = (RichEditControl)parameter;

            var dialog = new OpenFileDialog();
            dialog.Filter = "Alle Bilddateien (*.jpg; *.jpeg; *.png; *.bmp, *.gif; *.tif; *.tiff)|*.jpg;*.jpeg;*.png;*.bmp,*.gif;*.tif;*.tiff";

            var result = dialog.ShowDialog();

            if (result == true)
            {
                var originalMemoryStream = new MemoryStream();
                var compressedMemoryStream = new MemoryStream();
                long length;

                using (var originalImage = Image.FromFile(dialog.FileName))
                {
                    // The first encoding uses the default JPEG settings and only measures the
                    // size; the source image is released right after.
                    originalImage.Save(originalMemoryStream, ImageFormat.Jpeg);
                    length = originalMemoryStream.Length;
                }

                var quality = 75L;

                while (length > 500000 && quality > 0)
                {
                    var codecInfo2 = GetEncoder(ImageFormat.Jpeg);

                    var encoder2 = System.Drawing.Imaging.Encoder.Quality;

                    var encoderParams2 = new EncoderParameters(1);
                    encoderParams2.Param[0] = new EncoderParameter(encoder2, quality);

                    originalMemoryStream.Position = 0;
                    // Clearing the compressed stream before each attempt keeps only the latest
                    // result.
                    compressedMemoryStream.SetLength(0);
                    // Each attempt decodes the first JPEG again rather than the previous attempt's
                    // output, so quality loss does not build up across tries.
                    using (var compressedImage = Image.FromStream(originalMemoryStream))
                        compressedImage.Save(compressedMemoryStream, codecInfo2, encoderParams2);

                    length = compressedMemoryStream.Length;
                    quality -= 25;
                }

                // Quality reaches 0 only after the quality-25 attempt, so this means all three
                // tries still exceeded the limit.
                if (length > 500000 && quality == 0)
                {
                    Dialog.ShowInfo("Die gewählte Bilddatei ist zu groß");
                    compressedMemoryStream.Dispose();
                    originalMemoryStream.Dispose();
                    return;
                }

                originalMemoryStream.Position = 0;
                compressedMemoryStream.Position = 0;
                // An empty compressed stream means the loop never ran because the first JPEG was
                // already within the limit.
                if (compressedMemoryStream.Length == 0)
                {
                    richEdit.Document.InsertPicture(richEdit.Document.CaretPosition, Image.FromStream(originalMemoryStream));
                    compressedMemoryStream.Dispose();
                }
                else
                {
                    richEdit.Document.InsertPicture(richEdit.Document.CaretPosition, Image.FromStream(compressedMemoryStream));
                    originalMemoryStream.Dispose();
                }
            }
        }

        /// <summary>
        /// Requires an XPF RichEditControl on which the floating-picture command can execute.
        /// </summary>
        private bool CanInsertPicture(object parameter)
        {
            return parameter is DevExpress.Xpf.RichEdit.RichEditControl && RichEditUICommand.InsertFloatingPicture.CanExecute(parameter);
        }

        /// <summary>
        /// Builds a prepress setup for reports, with a "Checked" prefix when checked-report mode
        /// applies to the class year, and marks the current student in it. After the user picks a
        /// main (detail) template, it turns off header, footer, page breaks, page prevention, whole
        /// page and duplex, renders the merged report as HTML and appends it to the editor under a
        /// heading.
        /// </summary>
        private void InsertHtmlReport(object parameter)
        {
            if (CurrentStudent == null)
                return;

            var richEdit = (RichEditControl)parameter;
            // ClassYear must have a value here; Value on a null nullable throws.
            var isCheckedReportMode = CheckedReportMode.IsEnabled(CurrentStudent.SchoolClass.ClassYear.Value);
            var prepressViewModel = new PrepressViewModel(false, (isCheckedReportMode ? "Checked" : string.Empty) + "Reports");
            // The student entry is matched by reference to the current student object.
            var student = prepressViewModel.StudentSelection.Students.FirstOrDefault(s => s.Object == CurrentStudent);
            if (student != null)
                student.IsSelected = true;

            prepressViewModel.Load();

            var detailTemplate = prepressViewModel.SelectedDetailTemplate;
            var result = Dialog.ListBox("Hauptbereichsvorlage auswählen", "Vorlagen", prepressViewModel.DetailTemplates.ToArray(), ref detailTemplate, "Einfügen", "Abbrechen");

            // Any result other than 0, such as cancelling, ends without inserting.
            if (result != 0)
                return;

            prepressViewModel.SelectedDetailTemplate = detailTemplate;
            // These TemplateInfo names select the entries meaning no header area and no footer
            // area.
            prepressViewModel.SelectedHeaderTemplate =
                new TemplateInfo("Keinen Kopfbereich verwenden.repx", null, null);
            prepressViewModel.SelectedFooterTemplate =
                new TemplateInfo("Keinen Fußbereich verwenden.repx", null, null);
            prepressViewModel.IsPageBreakEnabled = false;
            prepressViewModel.IsPagePreventionEnabled = false;
            prepressViewModel.IsUseWholePageEnabled = false;
            prepressViewModel.IsDuplexEnabled = false;

            // The HTML arrives in a callback, and the document edits are dispatched to the main
            // window's dispatcher at Send priority because the control belongs to the UI thread.
            ReportCardViewModel.CreateMergedReport(prepressViewModel, isCheckedReportMode, true, null, true, html => MainWindow.Instance.Dispatcher.BeginInvoke(new Action(() =>
            {
                // As in InsertFileForAllStudents, only a non-empty document gets a new section,
                // and that section is set to A4 portrait.
                if (richEdit.Document.Range.Length > 1)
                {
                    richEdit.Document.AppendSection();

                    richEdit.Document.Sections[richEdit.Document.Sections.Count - 1].Page.PaperKind =
                        System.Drawing.Printing.PaperKind.A4;
                    richEdit.Document.Sections[richEdit.Document.Sections.Count - 1].Page.Landscape = false;
                }

                // The heading line names the student and is set to 14 pt.
                var firstParagraph =
                    richEdit.Document.AppendText($"Zeugnis für {CurrentStudent}\n");
                CharacterProperties characterProperties = null;

                // The finally block always pairs EndUpdateCharacters with the preceding
                // BeginUpdateCharacters.
                try
                {
                    characterProperties = richEdit.Document.BeginUpdateCharacters(firstParagraph);
                    characterProperties.FontSize = 14;
                }
                finally
                {
                    richEdit.Document.EndUpdateCharacters(characterProperties);
                }

                // A second line lists class, school year, term and issue date followed by a blank
                // line; ReportIssueDate has to be set. The returned range replaces firstParagraph,
                // so the HTML lands after it.
                firstParagraph = richEdit.Document.InsertText(firstParagraph.End,
                    $"Klasse: {CurrentStudent.SchoolClass}        " + "Schuljahr: " +
                    prepressViewModel.SelectedSchoolYear + "        " +
                    $"Halbjahr: {prepressViewModel.SelectedTerm}        " + "Ausgabedatum: " +
                    prepressViewModel.ReportIssueDate.Value.ToShortDateString() + "\n\n");

                try
                {
                    characterProperties = richEdit.Document.BeginUpdateCharacters(firstParagraph);
                    characterProperties.FontSize = 12;
                }
                finally
                {
                    richEdit.Document.EndUpdateCharacters(characterProperties);
                }

                // The report HTML goes after the information line.
                richEdit.Document.InsertHtmlText(firstParagraph.End, html);
            }), DispatcherPriority.Send, Array.Empty<object>()), null);
        }

        /// <summary>
        /// Encodes the student's stored image as JPEG and inserts it as a floating shape at the
        /// caret, unlike InsertPicture, which inserts inline.
        /// </summary>
        private void InsertStudentPicture(object parameter)
        {
            var richEdit = (RichEditControl)parameter;
            var memoryStream = new MemoryStream();
            CurrentStudent.Image.Save(memoryStream, ImageFormat.Jpeg);
            // The stream is rewound so the image source reads from the beginning.
            memoryStream.Position = 0;

            richEdit.Document.Shapes.InsertPicture(richEdit.Document.CaretPosition,
                new StreamDocumentImageSource(memoryStream));
        }

        /// <summary>
        /// Also requires a selected student who has an image, since InsertStudentPicture uses
        /// CurrentStudent.Image without a check.
        /// </summary>
        private bool CanInsertStudentPicture(object parameter)
        {
            return parameter is DevExpress.Xpf.RichEdit.RichEditControl && RichEditUICommand.InsertFloatingPicture.CanExecute(parameter) && CurrentStudent != null && CurrentStudent.HasImage;
        }

        /// <summary>
        /// Returns the first codec from GetImageDecoders whose FormatID equals the format's Guid,
        /// or null when none matches.
        /// </summary>
        private ImageCodecInfo GetEncoder(ImageFormat format)
        {
            return ImageCodecInfo.GetImageDecoders().FirstOrDefault(codec => codec.FormatID == format.Guid);
        }
    }
}
