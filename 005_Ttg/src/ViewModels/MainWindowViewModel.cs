/*
 * Runs the application's main window: it builds the navigation commands, keeps one view model per
 * workspace type together with a cached WPF view, and changes the active workspace only after the
 * outgoing one has saved. Besides navigation it runs several one-shot jobs: writing a
 * gzip-compressed JSON hand-over file from the Access database, checked-report data and report
 * layouts; downloading and decrypting Teamwork files before an import; exporting everything for a
 * sync run in the stationary installation; and writing all student data to CSV. State shared
 * across calls lives in the viewModels list, the views cache and the wait dialog. Load reopens the
 * workspace whose title SaveAsync stored, so the two bracket an application run.
 */
using DevExpress.XtraReports.UI;
using Microsoft.Win32;
using Newtonsoft.Json;
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.BusinessLogicLayer.VirtualModels;
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.DataAccessLayer;
using Jalbebex.Ttg.Dialogs.ViewModels;
using Jalbebex.Ttg.Dialogs.Views;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Engine.UI.ViewModels;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.IO;
using Jalbebex.Ttg.Noon;
using Jalbebex.Ttg.Noon.Engine.Core;
using Jalbebex.Ttg.Text.Resources;
using Jalbebex.Ttg.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace Jalbebex.Ttg.ViewModels
{
    /// <summary>
    /// Every workspace switch goes through ShowWorkspaceAsync; each Show… method only finds or
    /// creates the view model and passes it on.
    /// </summary>
    public sealed class MainWindowViewModel : ViewModelBase
    {
        private WorkspaceViewModel activeWorkspaceViewModel;
        private UserControl activeWorkspaceView;
        private CommandViewModel activeWorkspaceCommand;
        private ReadOnlyCollection<CommandViewModel> commands;
        private ICommand shutdownCommand;
        private ICommand showColorDialogCommand;
        private ICommand startRemoteAssistantCommand;
        private ICommand showSubjectAssignmentCommand;
        private ICommand showExportModuleCommand;
        private ICommand showImportModuleCommand;
        private ICommand showTeamworkImportModuleCommand;
        private ICommand showAboutCommand;
        private ICommand showUndoManagerCommand;
        private ICommand syncCommand;
        private ICommand autoUpdateCommand;
        private ICommand showChangeLogCommand;
        /// <summary>
        /// Holds at most one view model per workspace type, found by type test in the Show…
        /// methods. Nothing in this class removes entries, so a workspace keeps its state between
        /// visits even after its view has left the cache.
        /// </summary>
        private readonly List<WorkspaceViewModel> viewModels;
        /// <summary>
        /// Cache of views keyed by view-model instance. ShowWorkspaceAsync adds entries and the
        /// Remove… methods drop them, so the next visit builds a fresh view.
        /// </summary>
        private readonly Dictionary<WorkspaceViewModel, UserControl> views;
        /// <summary>
        /// Loading dialog shown while an uncached view is built. NewViewOnIsVisibleChanged disposes
        /// it once the view turns visible; otherwise the next uncached switch disposes and replaces
        /// it.
        /// </summary>
        private WaitDialog waitDialog;
        private string licenseHolder;
        private string currentSchoolType;
        private ICommand openPromotionCommand;
        private bool updateInstalled;
        private ICommand teamCommand;

        /// <summary>
        /// The title combines product name, informational version and a mode text that names the
        /// root folder only in portable mode. The LicenseChanged handler keeps LicenseHolder
        /// current whenever the registration changes after start-up.
        /// </summary>
        public MainWindowViewModel()
        {
            var mode = "Modus: " + (Folder.IsPortable ? "Mobil (" + Folder.Root + ")" : "Stationär");
            Title = string.Format("{0} v{1} [{2}]", EntryAssembly.Product, EntryAssembly.InformationalVersion, mode);
            HelpId = "001";
            viewModels = new List<WorkspaceViewModel>();
            views = new Dictionary<WorkspaceViewModel, UserControl>();
            Framework.Registration.LicenseChanged += (s, a) => UpdateLicense();

            // A missing config value casts to a null bool? and reads as false. When the flag is
            // set it is reset and saved at once, so UpdateInstalled is true only for the first
            // start after it was written.
            UpdateInstalled = ((bool?)AppConfig.GetValue("UpdateInstalled")).GetValueOrDefault();
            if (UpdateInstalled)
            {
                AppConfig.SetValue("UpdateInstalled", false);
                AppConfig.Save();
            }
        }

        public bool UpdateInstalled
        {
            get { return updateInstalled; }
            private set
            {
                if (updateInstalled != value)
                {
                    updateInstalled = value;
                    RaisePropertyChanged("UpdateInstalled");
                }
            }
        }

        public DateTime? InactiveStartTime { get; set; }

        /// <summary>
        /// Built on first read. UpdateCommands clears the field, so the next read rebuilds the list
        /// against the school-type flags current at that time.
        /// </summary>
        [NotNull]
        public ReadOnlyCollection<CommandViewModel> Commands
        {
            get
            {
                if (commands == null)
                {
                    var cmds = CreateCommands();
                    commands = new ReadOnlyCollection<CommandViewModel>(cmds);
                }

                return commands;
            }
        }

        public Window MainWindowView { get; set; }

        [NotNull]
        public ICommand ShutdownCommand => shutdownCommand ?? (shutdownCommand = new RelayCommand(param => Shutdown()));

        [NotNull]
        public ICommand ShowColorDialogCommand => showColorDialogCommand ?? (showColorDialogCommand = new RelayCommand(ShowColorDialog));

        [NotNull]
        public ICommand StartRemoteAssistantCommand => startRemoteAssistantCommand ?? (startRemoteAssistantCommand = new RelayCommand(StartRemoteAssistant));

        [NotNull]
        public ICommand ShowSubjectAssignmentCommand => showSubjectAssignmentCommand ?? (showSubjectAssignmentCommand = new RelayCommand(param => ShowSubjectAssignment()));

        [NotNull]
        public ICommand ShowExportModuleCommand => showExportModuleCommand ?? (showExportModuleCommand = new RelayCommand(ShowExportModule));

        [NotNull]
        public ICommand ShowImportModuleCommand => showImportModuleCommand ?? (showImportModuleCommand = new RelayCommand(ShowImportModule));

        public ICommand ShowTeamworkImportModuleCommand => showTeamworkImportModuleCommand ?? (showTeamworkImportModuleCommand = new RelayCommand(ShowTeamworkImportModule));

        public ICommand ShowAboutCommand => showAboutCommand ?? (showAboutCommand = new RelayCommand(ShowAbout));

        public ICommand SyncCommand => syncCommand ?? (syncCommand = new RelayCommand(Sync));

        public ICommand TeamCommand => teamCommand ?? (teamCommand = new RelayCommand(Team));

        /// <summary>
        /// Writes a hand-over file to a location the user picks. The file holds the Access tables,
        /// the checked-report data re-keyed with deterministic GUIDs, and every report layout file,
        /// all serialized by SaveData. The suggested name is today's short date with dots turned
        /// into underscores. Every early return leaves created false, so the success message
        /// appears only after the file was written.
        /// </summary>
        private void Team(object parameter)
        {
            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                Filter = "TLH-Team Weitergabedatei (*.ttg)|*.ttg",
                DefaultExt = ".ttg",
                FilterIndex = 1,
                FileName = DateTime.Today.ToShortDateString().Replace('.', '_') + ".ttg",
                Title = "Speicherort für die Weitergabedatei wählen"
            };

            // ShowDialog returns a bool?, and comparing with true treats both cancel and null as
            // no.
            if (dialog.ShowDialog() == true)
            {
                bool created = false;
                using (new WaitDialog("Die Weitergabedatei wird erstellt..."))
                {
                    // Gespeicherte Pfad abrufen.
                    string dataFolder = dialog.FileName;
                    // Reads every user table from the local Access file. On error that method has
                    // already shown a message and returns null, so the job stops here without a
                    // second dialog.
                    DataSet dataSet = ReadAllTablesFromAccessMdb(Path.Combine(Folder.DynamicData, "Ttg.mdb"));
                    if (dataSet == null)
                    {
                        // Returning inside the using block still disposes the wait dialog.
                        return;
                    }
                    // A separate report-card view model, not the one cached in viewModels, serves
                    // as the data source. If Load returns false, the job ends with an error
                    // message and no file is written.
                    ReportCardViewModel viewModel = new ReportCardViewModel(this);
                    if (viewModel.Load())
                    {
                        List<OldCheckedReport> oldReports = new List<OldCheckedReport>();
                        List<OldCheckedEntry> oldEntries = new List<OldCheckedEntry>();
                        List<OldCheckedOption> oldOptions = new List<OldCheckedOption>();
                        List<OldCheckedRating> oldRatings = new List<OldCheckedRating>();

                        // The loops set CurrentSchoolClass, then CurrentStudent, then
                        // CurrentCheckedReport before reading Students, CheckedReports and
                        // Sentences, so each read depends on the selection made just before it.
                        // Changing this order would collect data for the wrong class or student.
                        // Classes that are not in checked-report mode contribute no ratings.
                        foreach (SchoolClass schoolClass in viewModel.SchoolClasses)
                        {
                            viewModel.CurrentSchoolClass = schoolClass;
                            if (viewModel.IsCheckedReportMode)
                            {
                                foreach (Student schoolClassStudent in viewModel.Students)
                                {
                                    viewModel.CurrentStudent = schoolClassStudent;
                                    foreach (CheckedReport report in viewModel.CheckedReports)
                                    {
                                        // This is the same derivation as reportId in the template
                                        // loop below. As a result, every rating's ReportId matches
                                        // an OldCheckedReport.Id as long as the template's Id and
                                        // Title stay the same.
                                        Guid guidRep = GuidFactory.CreateGuidFromObjects(report.Template.Id, report.Template.Title);
                                        viewModel.CurrentCheckedReport = report;
                                        foreach (CheckedReportSentence sentence in viewModel.CurrentCheckedReport.Sentences)
                                        {
                                            // EntryId is built from the report GUID and the
                                            // sentence's entry id in the same way that
                                            // OldCheckedEntry.Id is built from reportId and
                                            // entry.Id. That shared derivation links ratings to
                                            // entries in the written file. Value packs the check
                                            // marks into a bit mask; for example, marks false,
                                            // true, true give binary 110, which is 6.
                                            OldCheckedRating oldRating = new OldCheckedRating()
                                            {
                                                SchoolClassId = viewModel.CurrentSchoolClass.Id,
                                                StudentId = report.StudentId,
                                                ReportId = guidRep,
                                                EntryId = GuidFactory.CreateGuidFromObjects(guidRep, sentence.EntryId),
                                                Value = ConvertToLong(sentence.CheckMarks)
                                            };
                                            // A sentence with no mark set yields 0 and is left
                                            // out, so the file holds only ratings with at least
                                            // one mark.
                                            if (oldRating.Value != 0)
                                            {
                                                oldRatings.Add(oldRating);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Templates are collected apart from the ratings, so a template without
                        // any ratings still appears in the file.
                        foreach (CheckedReportTemplate template in viewModel.GetCheckedReportTemplates())
                        {
                            Guid reportId = GuidFactory.CreateGuidFromObjects(template.Id, template.Title);

                            OldCheckedReport oldReport = new OldCheckedReport()
                            {
                                Id = reportId,
                                Name = template.Title
                            };
                            foreach (CheckedReportEntry entry in template.Entries)
                            {
                                OldCheckedEntry oldEntry = new OldCheckedEntry()
                                {
                                    Id = GuidFactory.CreateGuidFromObjects(reportId, entry.Id),
                                    ReportId = reportId,
                                    Text = entry.Text,
                                    Type = entry.Type
                                };

                                // Only Subtitle entries contribute option texts. Each text becomes
                                // an OldCheckedOption tied to its entry through EntryId and keeps
                                // its Index.
                                if (entry.Type == CheckedReportEntryType.Subtitle)
                                {
                                    foreach (CheckMarkText optionText in entry.CheckMarkTexts)
                                    {
                                        OldCheckedOption oldOption = new OldCheckedOption()
                                        {
                                            ReportId = reportId,
                                            EntryId = oldEntry.Id,
                                            Index = optionText.Index, 
                                            Text = optionText.Text
                                    };
                                        oldOptions.Add(oldOption);
                                    }

                                }

                                oldEntries.Add(oldEntry);
                            }

                            oldReports.Add(oldReport);
                        }

                        // Header-Templates
                        List<TtgReport> headerTemplates = DiskProxy.GetFiles(Folder.DynamicReportHeaderTemplates, "*.repx")
                            .Select(f =>
                                new TtgReport
                                {
                                    Name = Path.ChangeExtension(Path.GetFileName(f), ".xml"),
                                    Content = ReadReport(f)
                                })
                            .OrderBy(f => f.Name).ToList();

                        // Footer-Templates
                        List<TtgReport> footerTemplates = DiskProxy.GetFiles(Folder.DynamicReportFooterTemplates, "*.repx")
                            .Select(f =>
                                new TtgReport()
                                {
                                    Name = Path.ChangeExtension(Path.GetFileName(f), ".xml"),
                                    Content = ReadReport(f)
                                })
                            .OrderBy(f => f.Name).ToList();

                        // GradeBlock-Templates
                        List<TtgReport> gradeBlockTemplates = DiskProxy.GetFiles(Folder.DynamicReportGradesBlockTemplates, "*.repx")
                            .Select(f =>
                                new TtgReport()
                                {
                                    Name = Path.ChangeExtension(Path.GetFileName(f), ".xml"), 
                                    Content = ReadReport(f)
                                })
                            .OrderBy(f => f.Name).ToList();

                        // GradeDetail-Templates
                        List<TtgReport> gradeDetailTemplates = DiskProxy.GetFiles(Folder.DynamicReportTemplates, "*.repx")
                            .Select(f =>
                                new TtgReport()
                                {
                                    Name = Path.ChangeExtension(Path.GetFileName(f), ".xml"),
                                    Content = ReadReport(f)
                                })
                            .OrderBy(f => f.Name).ToList();

                        // List-Templates
                        List<TtgReport> listTemplates = DiskProxy.GetFiles(Folder.DynamicListTemplates, "*.repx")
                            .Select(f =>
                                new TtgReport()
                                {
                                    Name = Path.ChangeExtension(Path.GetFileName(f), ".xml"),
                                    Content = ReadReport(f)
                                })
                            .OrderBy(f => f.Name).ToList();

                        // Label-Templates
                        List<TtgReport> labelTemplates = DiskProxy.GetFiles(Folder.DynamicLabelTemplates, "*.repx")
                            .Select(f =>
                                new TtgReport()
                                {
                                    Name = Path.ChangeExtension(Path.GetFileName(f), ".xml"),
                                    Content = ReadReport(f)
                                })
                            .OrderBy(f => f.Name).ToList();

                        // Tables are looked up by fixed names. A table missing from the database
                        // leaves the matching property null, because the DataTableCollection
                        // indexer returns null for an unknown name.
                        TtgData data = new TtgData()
                        {
                            SchoolClasses = dataSet.Tables["SchoolClasses"],
                            Students = dataSet.Tables["Students"],
                            Subjects = dataSet.Tables["Subjects"],
                            Ratings = dataSet.Tables["Ratings"],
                            TextModules = dataSet.Tables["TextModules"],
                            Settings = dataSet.Tables["Settings"],

                            CheckedReports = oldReports,
                            CheckedEntries = oldEntries,
                            CheckedOptions = oldOptions,
                            CheckedRatings = oldRatings,

                            HeaderReports = headerTemplates,
                            FooterReports = footerTemplates,
                            GradeBlockReports = gradeBlockTemplates,
                            DetailReports = gradeDetailTemplates,
                            ListReports = listTemplates,
                            LabelReports = labelTemplates
                        };

                        // Exceptions from SaveData are not caught here. They leave the command
                        // after the wait dialog is disposed, and no success message is shown.
                        SaveData(data, dataFolder);
                        created = true;
                    }
                    else
                    {
                        Dialog.ShowError("Fehler bei der Weitergabe", "Die Ankreuzzeugnisse konnten nicht geladen werden.");
                    }
                }

                // The message comes after the using block, so the wait dialog is already closed
                // when it appears.
                if (created)
                {
                    Dialog.ShowInfo("Die Weitergabedatei wurde erfolgreich erstellt");
                }
            }

        }

        /// <summary>
        /// Liest den Inhalt einer übergebenen XtraReport-Datei und gibt diesen zurück.
        /// </summary>
        private byte[] ReadReport(string path)
        {
            // Loads a .repx layout through XtraReport and writes it back as XML into memory, so
            // the hand-over file carries each layout in XML form. The callers give each entry an
            // .xml extension to match.
            XtraReport report = new XtraReport();
            report.LoadLayout(path);

            using (MemoryStream stream = new MemoryStream())
            {
                report.SaveLayoutToXml(stream);
                return stream.ToArray();
            }
        }


        /// <summary>
        /// One selectable option of a Subtitle entry in the hand-over file. ReportId and EntryId
        /// point to the OldCheckedReport and OldCheckedEntry it belongs to.
        /// </summary>
        public class OldCheckedOption
        {
            /// <summary>
            /// Die GUID des Zeugnisses/ Template.
            /// </summary>
            public Guid ReportId { get; set; }

            /// <summary>
            /// Die GUID des Kriteriums.
            /// </summary>
            public Guid EntryId { get; set; }
            /// <summary>
            /// Der Index für dieses Ankreuzkriterium.
            /// </summary>
            public int Index { get; set; }
            /// <summary>
            /// Gibt den Text für dieses Ankreuzkriterium an.
            /// </summary>
            public string Text { get; set; }
        }

        /// <summary>
        /// Flattened checked-report entry. Its Id combines the report GUID with the entry id, so
        /// equal entry ids in different templates still get distinct GUIDs.
        /// </summary>
        public class OldCheckedEntry
        {
            /// <summary>
            /// Die GUID des Zeugnisses/ Template.
            /// </summary>
            public Guid ReportId { get; set; }

            /// <summary>
            /// Diese ID wurde aus der Report-Id und der Original-Entry-Id erzeugt.
            /// </summary>
            public Guid Id { get; set; }

            /// <summary>
            /// Gibt den Typ des Ankreuzkriterium an.
            /// </summary>
            public CheckedReportEntryType Type { get; set; }
            /// <summary>
            /// Ankreuzkriterium
            /// </summary>
            public string Text { get; set; }
        }

        /// <summary>
        /// Steht für ein Ankreuzzeugnis-Report.
        /// </summary>
        public class OldCheckedReport
        {
            /// <summary>
            /// Diese Guid ist aus den alten Daten heraus gebastelt worden, um unabhängig vom Zeichensatz zu werden.
            /// </summary>
            public Guid Id { get; set; }
            /// <summary>
            /// Der Titel des Zeugnisses.
            /// </summary>
            public string Name { get; set; }
        }

        /// <summary>
        /// One student's marks for one entry of one report in one class. All four GUIDs refer to
        /// objects written elsewhere in the same TtgData.
        /// </summary>
        public class OldCheckedRating
        {
            public Guid SchoolClassId { get; set; }
            public Guid StudentId { get; set; }
            public Guid ReportId { get; set; }
            public Guid EntryId { get; set; }
            /// <summary>
            /// Bit mask from ConvertToLong: bit i is set when check mark i is ticked, so at most 64
            /// marks fit.
            /// </summary>
            public long Value { get; set; }
        }

        /// <summary>
        /// Turns arbitrary values into stable GUIDs. The same input yields the same GUID on every
        /// run and every machine, which lets the hand-over data link records without storing the
        /// original keys.
        /// </summary>
        public static class GuidFactory
        {
            // Namespace-ID: Muss konstant sein!
            private static readonly Guid NamespaceId = new Guid("44444444-4444-4444-4444-444444444444");

            /// <summary>
            /// Joins the ToString output of each argument with no separator and hashes the result,
            /// so argument order matters. Because there is no separator, ("ab", "c") and ("a",
            /// "bc") produce the same GUID. A null argument throws a NullReferenceException.
            /// </summary>
            public static Guid CreateGuidFromObjects(params object[] objects)
            {
                StringBuilder stringBuilder = new StringBuilder();
                foreach (object obj in objects)
                {
                    stringBuilder.Append(obj.ToString());
                }

                return CreateGuidFromHash(stringBuilder.ToString());
            }

            /// <summary>
            /// Builds a name-based version 5 GUID. It runs SHA-1 over the namespace bytes followed
            /// by the UTF-8 input, keeps the first 16 hash bytes and forces the version and variant
            /// bits. Any change to NamespaceId changes every GUID produced here, so ids written
            /// before and after such a change would no longer match.
            /// </summary>
            public static Guid CreateGuidFromHash(string input)
            {
                Guid namespaceId = NamespaceId;
                // Guid.ToByteArray stores its first three fields little-endian. The swap puts them
                // into big-endian order, so the hash sees the bytes in the order the GUID is
                // written as text.
                byte[] namespaceBytes = namespaceId.ToByteArray();
                SwapByteOrder(namespaceBytes);

                byte[] nameBytes = Encoding.UTF8.GetBytes(input);

                // TransformBlock feeds the namespace, and TransformFinalBlock appends the name and
                // finishes the hash. The result equals hashing the two arrays joined together.
                using (var sha1 = System.Security.Cryptography.SHA1.Create())
                {
                    sha1.TransformBlock(namespaceBytes, 0, namespaceBytes.Length, null, 0);
                    sha1.TransformFinalBlock(nameBytes, 0, nameBytes.Length);
                    byte[] hash = sha1.Hash;

                    byte[] newGuid = new byte[16];
                    // SHA-1 yields 20 bytes; only the first 16 form the GUID.
                    Array.Copy(hash, 0, newGuid, 0, 16);

                    // The upper nibble of byte 6 becomes 5, the version, and the top two bits of
                    // byte 8 become binary 10, the variant. For example, byte 6 = 0xA7 becomes
                    // 0x57, and byte 8 = 0xFF becomes 0xBF.
                    newGuid[6] = (byte)((newGuid[6] & 0x0F) | (5 << 4));
                    newGuid[8] = (byte)((newGuid[8] & 0x3F) | 0x80);

                    // Swapping back turns the big-endian bytes into the layout the Guid(byte[])
                    // constructor expects, so the resulting GUID prints in the hashed byte order.
                    SwapByteOrder(newGuid);
                    namespaceId = new Guid(newGuid);
                }

                return namespaceId;
            }

            /// <summary>
            /// Reverses the 4-byte first field and the two 2-byte fields in place; calling it twice
            /// restores the input.
            /// </summary>
            private static void SwapByteOrder(byte[] guid)
            {
                Swap(guid, 0, 3);
                Swap(guid, 1, 2);
                Swap(guid, 4, 5);
                Swap(guid, 6, 7);
            }
            
            private static void Swap(byte[] guid, int left, int right)
            {
                byte temp = guid[left];
                guid[left] = guid[right];
                guid[right] = temp;
            }

        }

        /// <summary>
        /// Maps check marks to bits by position, with index 0 going to bit 0. For example, marks
        /// true, false, true give 1 + 4 = 5. An empty collection returns 0, and a 65th mark that is
        /// set makes SetBit throw at index 64.
        /// </summary>
        private static long ConvertToLong(ReadOnlyObservableCollection<BoolValue> sentenceCheckMarks)
        {
            long result = 0L;

            for (int i = 0; i < sentenceCheckMarks.Count; i++)
            {
                if (sentenceCheckMarks[i].Value)
                {
                    result = SetBit(result, i);
                }
            }

            return result;
        }

        /// <summary>
        /// Setzt das Bit an der angegebenen Position auf 1.
        /// </summary>
        /// <param name="value">
        /// Der aktuelle Wert der Zahl.
        /// </param>
        /// <param name="index">
        /// Die Position (0–63), die gesetzt werden soll.
        /// </param>
        /// <returns>
        /// Die neue Zahl mit gesetztem Bit.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Wenn der Index außerhalb von 0–63 liegt.
        /// </exception>
        public static long SetBit(long value, int index)
        {
            // Index 63 is the sign bit, so SetBit(0, 63) returns long.MinValue.
            if (index < 0 || index > 63)
                throw new ArgumentOutOfRangeException(nameof(index), "Index muss zwischen 0 und 63 liegen.");

            // SetBit(5, 1) returns 7; setting a bit that is already set leaves the value
            // unchanged.
            return value | (1L << index);
        }

        /// <summary>
        /// Löscht das Bit an der angegebenen Position (setzt es auf 0).
        /// </summary>
        public static long ClearBit(long value, int index)
        {
            if (index < 0 || index > 63)
                throw new ArgumentOutOfRangeException(nameof(index), "Index muss zwischen 0 und 63 liegen.");

            // ClearBit(7, 1) returns 5; clearing a bit that is not set changes nothing.
            return value & ~(1L << index);
        }

        /// <summary>
        /// Prüft, ob das Bit an der angegebenen Position gesetzt ist.
        /// </summary>
        public static bool GetBit(long value, int index)
        {
            if (index < 0 || index > 63)
                throw new ArgumentOutOfRangeException(nameof(index), "Index muss zwischen 0 und 63 liegen.");

            // GetBit(5, 2) is true and GetBit(5, 1) is false.
            return (value & (1L << index)) != 0;
        }

        /// <summary>
        /// Root object of the hand-over file. Json.NET writes each DataTable as an array of row
        /// objects and each byte array as a Base64 string.
        /// </summary>
        public class TtgData
        {
            /// <summary>
            /// Alle SchoolClasses.
            /// </summary>
            public DataTable SchoolClasses { get; set; }

            /// <summary>
            /// Alle Students.
            /// </summary>
            public DataTable Students { get; set; }

            /// <summary>
            /// Alle Subjects.
            /// </summary>
            public DataTable Subjects { get; set; }

            /// <summary>
            /// Alle Ratings.
            /// </summary>
            public DataTable Ratings { get; set; }

            /// <summary>
            /// Alle TextModules
            /// </summary>
            public DataTable TextModules { get; set; }

            /// <summary>
            /// Settings
            /// </summary>
            public DataTable Settings { get; set; }

            /// <summary>
            /// Alle Reports.
            /// </summary>
            public List<OldCheckedReport> CheckedReports { get; set; }

            /// <summary>
            /// Alle Entries.
            /// </summary>
            public List<OldCheckedEntry> CheckedEntries { get; set; }

            /// <summary>
            /// Alle Options.
            /// </summary>
            public List<OldCheckedOption> CheckedOptions { get; set; }

            /// <summary>
            /// Alle Ratings.
            /// </summary>
            public List<OldCheckedRating> CheckedRatings { get; set; }

            /// <summary>
            /// Alle Header-Reports.
            /// </summary>
            public List<TtgReport> HeaderReports { get; set; }

            /// <summary>
            /// Alle Footer-Reports.
            /// </summary>
            public List<TtgReport> FooterReports { get; set; }

            /// <summary>
            /// Alle Grade-Block-Reports.
            /// </summary>
            public List<TtgReport> GradeBlockReports { get; set; }

            /// <summary>
            /// Alle Grade-Detail-Reports.
            /// </summary>
            public List<TtgReport> DetailReports { get; set; }

            /// <summary>
            /// Alle List-Reports.
            /// </summary>
            public List<TtgReport> ListReports { get; set; }

            /// <summary>
            /// Alle Label-Reports.
            /// </summary>
            public List<TtgReport> LabelReports { get; set; }
        }

        /// <summary>
        /// Content holds the XML layout bytes from ReadReport; Name is the source file name with
        /// the extension changed to .xml.
        /// </summary>
        public class TtgReport
        {
            /// <summary>
            /// Name des Reports.
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// Der Inhalt des Reports.
            /// </summary>
            public byte[] Content { get; set; }
        }

        /// <summary>
        /// Serializes to indented JSON, encodes it as UTF-8 and gzip-compresses it. The whole file
        /// is then written in one call, replacing any existing file at that path. Reference loops
        /// are skipped rather than failing serialization.
        /// </summary>
        private static void SaveData(TtgData data, string targetPath)
        {
            var settings = new JsonSerializerSettings
            {
                Formatting = Formatting.Indented,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            };

            string json = JsonConvert.SerializeObject(data, settings);
            byte[] jsonBytes = Encoding.UTF8.GetBytes(json);

            // JSON komprimieren
            byte[] compressedBytes;
            using (var ms = new MemoryStream())
            {
                // Closing the gzip stream also closes ms, but MemoryStream.ToArray still returns
                // the buffer after close.
                using (var gzip = new GZipStream(ms, CompressionMode.Compress))
                {
                    gzip.Write(jsonBytes, 0, jsonBytes.Length);  
                    gzip.Close(); // wichtig: muss vor ms.ToArray() passieren
                    compressedBytes = ms.ToArray();
                }
            }
            File.WriteAllBytes(targetPath, compressedBytes);
        }

        /// <summary>
        /// Loads every user table from an Access file through the Jet OLE DB provider into one
        /// DataSet, naming each DataTable after its source table. Any exception shows an error and
        /// yields null, so callers must check for null. The connection is closed in every case.
        /// </summary>
        private static DataSet ReadAllTablesFromAccessMdb(string databasePath)
        {
            DataSet dataSet = new DataSet();
            var connection = new OleDbConnection($@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source={databasePath};User Id=admin;Password=;");

            try
            {
                connection.Open();

                // Hole alle Tabellen im aktuellen Schema
                var tablesTable = connection.GetSchema("Tables");

                // GetSchema("Tables") lists one row per table or view together with its type. Only
                // rows typed exactly TABLE are read, so system tables and views are skipped.
                foreach (DataRow row in tablesTable.Rows)
                {
                    string tableName = row["TABLE_NAME"].ToString();
                    string tableType = row["TABLE_TYPE"].ToString();

                    // Nur "TABLE", keine "SYSTEM TABLE"
                    if (tableType == "TABLE")
                    {
                        // A closing bracket in a table name is doubled so the name stays one
                        // bracketed identifier; for example, a]b becomes [a]]b]. Fill uses the
                        // connection that is already open.
                        var adapter = new OleDbDataAdapter($"SELECT * FROM [{tableName.Replace("]", "]]")}]", connection);
                        adapter.Fill(dataSet, tableName);
                    }
                }
            }
            catch (Exception ex)
            {
                Dialog.ShowError("Fehler bei der Datenweitergabe", ex.Message, ex);
                dataSet = null;
            }
            finally
            {
                connection.Close();
            }

            return dataSet;
        }

        public ICommand AutoUpdateCommand => autoUpdateCommand ?? (autoUpdateCommand = new RelayCommand(AutoUpdate));

        public ICommand ShowChangeLogCommand => showChangeLogCommand ?? (showChangeLogCommand = new RelayCommand(ShowChangeLog));

        public ICommand ExportAllCommand => CreateOrGetCommand(ExportAll, null, "ExportAllCommand");

        public ICommand ShowRegistrationCommand => CreateOrGetCommand(ShowRegistration, null, "ShowRegistrationCommand");

        /// <summary>
        /// Set only by ShowWorkspaceAsync. Every set raises a change notification, even when the
        /// value is the same.
        /// </summary>
        public WorkspaceViewModel ActiveWorkspaceViewModel
        {
            get { return activeWorkspaceViewModel; }
            private set
            {
                activeWorkspaceViewModel = value;
                RaisePropertyChanged("ActiveWorkspaceViewModel");
            }
        }

        public UserControl ActiveWorkspaceView
        {
            get { return activeWorkspaceView; }
            private set
            {
                activeWorkspaceView = value;
                RaisePropertyChanged("ActiveWorkspaceView");
            }
        }

        public CommandViewModel ActiveWorkspaceCommand
        {
            get { return activeWorkspaceCommand; }
            set
            {
                activeWorkspaceCommand = value;
                RaisePropertyChanged("ActiveWorkspaceCommand");
            }
        }

        public string CurrentSchoolType
        {
            get { return currentSchoolType; }
            private set
            {
                if (currentSchoolType != value)
                {
                    currentSchoolType = value;
                    RaisePropertyChanged("CurrentSchoolType");
                }
            }
        }

        /// <summary>
        /// Falls back to the computed school year when no SchoolYear setting exists; the fallback
        /// is not stored.
        /// </summary>
        public string CurrentYear
        {
            get
            {
                string schoolYear = (string)Setting.Get("SchoolYear");
                if (schoolYear == null)
                {
                    schoolYear = Promotion.GetCorrectSchoolYear();
                }

                return schoolYear;
            }
        }

        /// <summary>
        /// A stored term of 2 yields "2. Halbjahr"; without a stored term the computed one is used.
        /// </summary>
        public string CurrentTerm
        {
            get
            {
                int? term = (int?)Setting.Get("Term");
                if (term == null)
                {
                    term = Promotion.GetCorrectTerm();
                }
                return string.Format("{0}. Halbjahr", term);
            }
        }

        public string LicenseHolder
        {
            get { return licenseHolder; }
            set
            {
                if (licenseHolder != value)
                {
                    licenseHolder = value;
                    RaisePropertyChanged("LicenseHolder");
                }
            }
        }

        /// <summary>
        /// Always false. OpenPromotion still raises a change for this property after its dialog
        /// finishes.
        /// </summary>
        public bool IsPromotionShortcutVisible
        {
            get
            {
                return false;
            }
        }

        public ICommand OpenPromotionCommand
        {
            get { return openPromotionCommand ?? (openPromotionCommand = new RelayCommand(OpenPromotion)); }
        }

        /// <summary>
        /// Drops the cached views of six workspace types and clears their DataContext, so the
        /// detached views no longer bind to their view models. The view models stay in viewModels,
        /// which keeps their state; the next ShowWorkspaceAsync builds a new view for each. Types
        /// that were never opened have no view model and are skipped.
        /// </summary>
        public void RemoveViewsFromCache()
        {
            WorkspaceViewModel vm = viewModels.FirstOrDefault(w => w is ReportCardViewModel);
            if (vm != null)
            {
                views.TryGetValue(vm, out var view);
                views.Remove(vm);
                if (view != null)
                {
                    view.DataContext = null;
                }
            }

            vm = viewModels.FirstOrDefault(w => w is DocumentationViewModel);
            if (vm != null)
            {
                views.TryGetValue(vm, out var view);
                views.Remove(vm);
                if (view != null)
                {
                    view.DataContext = null;
                }
            }

            vm = viewModels.FirstOrDefault(w => w is RecordViewModel);
            if (vm != null)
            {
                views.TryGetValue(vm, out var view);
                views.Remove(vm);
                if (view != null)
                {
                    view.DataContext = null;
                }
            }

            vm = viewModels.FirstOrDefault(w => w is AttachmentViewModel);
            if (vm != null)
            {
                views.TryGetValue(vm, out var view);
                views.Remove(vm);
                if (view != null)
                {
                    view.DataContext = null;
                }
            }

            vm = viewModels.FirstOrDefault(w => w is JudgementsViewModel);
            if (vm != null)
            {
                views.TryGetValue(vm, out var view);
                views.Remove(vm);
                if (view != null)
                {
                    view.DataContext = null;
                }
            }

            vm = viewModels.FirstOrDefault(w => w is AllReferencesViewModel);
            if (vm != null)
            {
                views.TryGetValue(vm, out var view);
                views.Remove(vm);
                if (view != null)
                {
                    view.DataContext = null;
                }
            }
        }

        /// <summary>
        /// Removes only the cache entry and leaves the view's DataContext as it is, unlike
        /// RemoveViewsFromCache.
        /// </summary>
        public void RemoveDocumentationFromCache()
        {
            WorkspaceViewModel vm = viewModels.FirstOrDefault(w => w is DocumentationViewModel);
            if (vm != null)
            {
                views.Remove(vm);
            }
        }

        /// <summary>
        /// ShowWorkspaceAsync calls this right after the record workspace has been shown, so each
        /// visit to it gets a new view.
        /// </summary>
        public void RemoveRecordsFromCache()
        {
            WorkspaceViewModel vm = viewModels.FirstOrDefault(w => w is RecordViewModel);
            if (vm != null)
            {
                views.Remove(vm);
            }
        }

        /// <summary>
        /// Works like the record case: the attachment view is rebuilt on every visit.
        /// </summary>
        public void RemoveAttachmentsFromCache()
        {
            WorkspaceViewModel vm = viewModels.FirstOrDefault(w => w is AttachmentViewModel);
            if (vm != null)
            {
                views.Remove(vm);
            }
        }

        /// <summary>
        /// The dialog's result is ignored; the callback only re-raises the visibility of the
        /// shortcut.
        /// </summary>
        private void OpenPromotion(object parameter)
        {
            Action<bool?> resultAction = p => { RaisePropertyChanged("IsPromotionShortcutVisible"); };

            Promotion.ShowDialogAsync(true, resultAction);
        }

        private void ShowColorDialog(object parameter)
        {
            ThemeViewModel viewModel = new ThemeViewModel();
            ThemeView view = new ThemeView();
            ChildWindow window = new ChildWindow(viewModel, view, Strings.Ok);
            window.ShowModal();
        }

        /// <summary>
        /// Central workspace switch. It stops while the current workspace reports CanClose false.
        /// Otherwise it saves the current workspace synchronously and then asynchronously, and
        /// stops if either save fails. Next it finds or creates the view, makes it active, loads
        /// the new view model and finally prunes cache entries. Because saving comes first, a
        /// failed save leaves the old workspace active and untouched.
        /// </summary>
        public async Task ShowWorkspaceAsync(WorkspaceViewModel viewModel)
        {
            if (ActiveWorkspaceViewModel != null && !ActiveWorkspaceViewModel.CanClose)
            {
                return;
            }

            // A null target clears the view and the command marker but leaves
            // ActiveWorkspaceViewModel as it was.
            if (viewModel == null)
            {
                ActiveWorkspaceView = null;
                ActiveWorkspaceCommand = null;
                return;
            }

            var persistent = ActiveWorkspaceViewModel as IPersistent;

            // When the workspace is not IPersistent, persistent?.Save() is null, and null == false
            // is false. So only an explicit false stops the switch.
            if (persistent?.Save() == false)
            {
                return;
            }
            var asyncPersistant = ActiveWorkspaceViewModel as IAsyncPersistent;
            if (asyncPersistant != null)
            {
                if (!await asyncPersistant.SaveAsync())
                {
                    return;
                }
            }

            // Remembered before the switch so the documentation view can be dropped once another
            // workspace has taken over.
            DocumentationViewModel old = ActiveWorkspaceViewModel as DocumentationViewModel;

            UserControl view;
            // A cached view only loses its visibility handler; no wait dialog is shown, because
            // nothing has to be built.
            if (views.ContainsKey(viewModel))
            {
                // View found in cache.
                view = views[viewModel];
                view.IsVisibleChanged -= NewViewOnIsVisibleChanged;
            }
            else
            {
                // A wait dialog still open from an earlier switch is disposed before a new one is
                // created.
                if (waitDialog != null)
                {
                    waitDialog.Dispose();
                }

                waitDialog = new WaitDialog("Modul \"" + viewModel.Title + "\" wird geladen");
                // Create view and connect to viewmodel via databinding.
                view = GetView(viewModel);
                // The handler closes the wait dialog when the new view first becomes visible; the
                // cache branch above detaches it again on the next visit.
                view.IsVisibleChanged += NewViewOnIsVisibleChanged;
                view.DataContext = viewModel;
                views.Add(viewModel, view);
            }

            // Setting ViewModel must be done after creation of (and connection to) the view.
            ActiveWorkspaceViewModel = viewModel;
            ActiveWorkspaceView = view;

            // Loading runs after the view is bound and active, so changes made while loading reach
            // the view through data binding. A view model that implements both interfaces loads
            // twice, first synchronously and then asynchronously.
            if (viewModel is IPersistent p)
            {
                p.Load();
            }
            if (viewModel is IAsyncPersistent asyncLoad)
            {
                await asyncLoad.LoadAsync();
            }
            // Leaving documentation drops its view. Entering records or attachments drops the view
            // just shown, so those views are rebuilt on the next visit.
            if (old != null)
            {
                RemoveDocumentationFromCache();
            }
            if (ActiveWorkspaceViewModel is RecordViewModel)
            {
                RemoveRecordsFromCache();
            }

            if (ActiveWorkspaceViewModel is AttachmentViewModel)
            {
                RemoveAttachmentsFromCache();
            }
        }

        /// <summary>
        /// Only a change to visible closes the dialog; the field keeps the disposed instance until
        /// the next uncached switch replaces it.
        /// </summary>
        private void NewViewOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            if ((bool)args.NewValue && waitDialog != null)
            {
                 waitDialog.Dispose();
            }
        }

        /// <summary>
        /// Maps each view-model type to its view by type test, and the first match wins, so a
        /// subtype must be listed before its base type. An unknown type returns null.
        /// </summary>
        private static UserControl GetView(WorkspaceViewModel viewModel)
        {
            if (viewModel is Noon.NoonViewModel)
            {
                return new Noon.NoonView();
            }
            if (viewModel is AllSchoolClassesViewModel)
            {
                return new AllSchoolClassesView();
            }
            if (viewModel is AllStudentsViewModel)
            {
                return new AllStudentsView();
            }
            if (viewModel is AllReferencesViewModel)
            {
                return new AllReferencesView();
            }
            if (viewModel is CalendarViewModel)
            {
                return new CalendarView();
            }
            if (viewModel is TextModulesViewModel)
            {
                return new TextModulesView();
            }
            if (viewModel is StudentGradesViewModel)
            {
                return new StudentGradesView();
            }
            if (viewModel is ReportCardViewModel)
            {
                return new ReportCardView();
            }
            if (viewModel is DocumentationViewModel)
            {
                return new DocumentationView();
            }
            if (viewModel is RecordViewModel)
            {
                return new RecordView();
            }
            if (viewModel is JudgementsViewModel)
            {
                return new JudgementsView();
            }
            if (viewModel is CheckedReportViewModel)
            {
                return new CheckedReportView();
            }
            if (viewModel is ExportViewModel)
            {
                return new ExportView();
            }
            if (viewModel is ImportViewModel)
            {
                return new ImportView();
            }
            if (viewModel is SubjectAssignmentViewModel)
            {
                return new SubjectAssignmentView();
            }
            if (viewModel is PivotViewModel)
            {
                return new PivotView();
            }
            if (viewModel is TransitionViewModel)
            {
                return new TransitionView();
            }
            if (viewModel is AttachmentViewModel)
            {
                return new AttachmentView();
            }

            return null;
        }

        private static void Shutdown()
        {
            // Shutdown the current application by closing the MainWindow from
            // which all windows and pages are spawned.
            Application.Current.MainWindow.Close();
        }

        /// <summary>
        /// The titles double as keys: Load and OnRequestSwitchWorkspace find entries by exact
        /// title, and SaveAsync stores the active title. Renaming an entry therefore requires
        /// changing those lookups too. Some entries depend on school-type flags read while the list
        /// is built.
        /// </summary>
        private List<CommandViewModel> CreateCommands()
        {
            List<CommandViewModel> cmds = new List<CommandViewModel>
            {
                new CommandViewModel("Teamwork", new RelayCommand(param => ShowNoon())),
                new CommandViewModel("Klassen", new RelayCommand(param => ShowAllSchoolClasses())),
                new CommandViewModel("Schüler", new RelayCommand(param => ShowAllStudents())),
                new CommandViewModel("Zeugnis", new RelayCommand(param => ShowReportCard())),
                new CommandViewModel("Notenübersicht", new RelayCommand(ShowStudentGrades)),
                new CommandViewModel("Beurteilungsübersicht", new RelayCommand(param => ShowJudgements())),
                new CommandViewModel("Historienübersicht", new RelayCommand(ShowPivot))
            };

            // The attachment entry is added when IsPrimarySchoolLowerSaxony, IsHS or IsFS is set;
            // the transition and career entries are added only for IsPrimarySchoolLowerSaxony.
            if (Schools.IsPrimarySchoolLowerSaxony || Schools.IsHS || Schools.IsFS)
            {
                cmds.Add(new CommandViewModel("Anhang zum Zeugnis", new RelayCommand(ShowAttachment)));
            }

            if (Schools.IsPrimarySchoolLowerSaxony)
            {
                cmds.Add(new CommandViewModel("Übergangsbogen", new RelayCommand(ShowTransition)));
            }

            if (Schools.IsPrimarySchoolLowerSaxony)
            {
                cmds.Add(new CommandViewModel("Laufbahn", new RelayCommand(ShowAllReferences)));
            }

            cmds.Add(new CommandViewModel("Beratungsprotokoll", new RelayCommand(param => ShowRecords())));

            cmds.Add(new CommandViewModel("Dokumentation", new RelayCommand(param => ShowDocumentation())));
            cmds.Add(new CommandViewModel("Textbausteine", new RelayCommand(param => ShowTextModules())));
            cmds.Add(new CommandViewModel("Kalender", new RelayCommand(param => ShowCalendar())));
            return cmds;
        }

        /// <summary>
        /// Discards the list and notifies bindings, which re-read Commands and so rebuild it.
        /// </summary>
        public void UpdateCommands()
        {
            commands = null;
            RaisePropertyChanged("Commands");
        }

        private async void ShowColumbus()
        {
        }

        /// <summary>
        /// All Show… methods follow this pattern. Nothing happens if this workspace is already
        /// active. Otherwise the single view model of this type is reused or created, and it is
        /// subscribed to RequestSwitchWorkspace only on creation, so the handler is attached once.
        /// The demo notice appears on every call while the module is unregistered.
        /// </summary>
        private async void ShowReportCard()
        {
            if (ActiveWorkspaceViewModel is ReportCardViewModel)
            {
                return;
            }

            var viewModel = (ReportCardViewModel)viewModels.FirstOrDefault(w => w is ReportCardViewModel);
            if (viewModel == null)
            {
                viewModel = new ReportCardViewModel(this);
                viewModel.RequestSwitchWorkspace += OnRequestSwitchWorkspace;
                viewModels.Add(viewModel);
            }

            if (!Framework.Registration.VerifyReportModule())
            {
                string message = "Die Zeugniseingabe wurde bisher nicht registriert und läuft daher als Demoversion.";
                Dialog.ShowInfoTopMost("Sie arbeiten mit einer Demoversion der Zeugniseingabe", message + " Als Einschränkung wird jeder zum Zeugnis gehörige Druck mit einem Wasserzeichen versehen.");
            }

            await ShowWorkspaceAsync(viewModel);
        }

        private async void ShowDocumentation()
        {
            if (ActiveWorkspaceViewModel is DocumentationViewModel)
            {
                return;
            }

            DocumentationViewModel viewModel = (DocumentationViewModel)viewModels.FirstOrDefault(w => w is DocumentationViewModel);
            if (viewModel == null)
            {
                viewModel = new DocumentationViewModel();
                viewModel.RequestSwitchWorkspace += OnRequestSwitchWorkspace;
                viewModels.Add(viewModel);
            }

            if (!Framework.Registration.VerifyDocumentationModule())
            {
                string message = "Die Dokumentation wurde bisher nicht registriert und läuft daher als Demoversion.";
                Dialog.ShowInfoTopMost("Sie arbeiten mit einer Demoversion der Dokumentation", message);
            }

            await ShowWorkspaceAsync(viewModel);
        }

        private async void ShowRecords()
        {
            if (ActiveWorkspaceViewModel is RecordViewModel)
            {
                return;
            }

            RecordViewModel viewModel = (RecordViewModel)viewModels.FirstOrDefault(w => w is RecordViewModel);
            if (viewModel == null)
            {
                viewModel = new RecordViewModel();
                viewModel.RequestSwitchWorkspace += OnRequestSwitchWorkspace;
                viewModels.Add(viewModel);
            }

            // Uses the documentation module check, so the records workspace runs as a demo exactly
            // when documentation does.
            if (!Framework.Registration.VerifyDocumentationModule())
            {
                string message = "Das Beratungsprotokoll wurde bisher nicht registriert und läuft daher als Demoversion.";
                Dialog.ShowInfoTopMost("Sie arbeiten mit einer Demoversion des Beratungsprotokolls", message);
            }

            await ShowWorkspaceAsync(viewModel);
        }

        /// <summary>
        /// Public so other code can open the checked-report workspace; it has no entry in
        /// CreateCommands.
        /// </summary>
        public async void ShowCheckedReport()
        {
            if (ActiveWorkspaceViewModel is CheckedReportViewModel)
            {
                return;
            }

            var viewModel = (CheckedReportViewModel)viewModels.FirstOrDefault(w => w is CheckedReportViewModel);
            if (viewModel == null)
            {
                viewModel = new CheckedReportViewModel();
                viewModel.RequestSwitchWorkspace += OnRequestSwitchWorkspace;
                viewModels.Add(viewModel);
            }

            if (!Framework.Registration.VerifyReportModule())
            {
                string message = "Die Zeugniseingabe wurde bisher nicht registriert und läuft daher als Demoversion.";
                Dialog.ShowInfoTopMost("Sie arbeiten mit einer Demoversion der Zeugniseingabe", message + " Als Einschränkung wird jeder zum Zeugnis gehörige Druck mit einem Wasserzeichen versehen.");
            }

            await ShowWorkspaceAsync(viewModel);
        }

        private async void ShowNoon()
        {
            if (ActiveWorkspaceViewModel is Noon.NoonViewModel)
            {
                return;
            }

            Noon.NoonViewModel viewModel = (Noon.NoonViewModel)viewModels.FirstOrDefault(w => w is Noon.NoonViewModel);
            if (viewModel == null)
            {
                viewModel = new Noon.NoonViewModel();
                viewModel.RequestSwitchWorkspace += OnRequestSwitchWorkspace;
                viewModels.Add(viewModel);
            }

            await ShowWorkspaceAsync(viewModel);
        }

        private async void ShowAllSchoolClasses()
        {
            if (ActiveWorkspaceViewModel is AllSchoolClassesViewModel)
            {
                return;
            }

            AllSchoolClassesViewModel viewModel = (AllSchoolClassesViewModel)viewModels.FirstOrDefault(w => w is AllSchoolClassesViewModel);
            if (viewModel == null)
            {
                viewModel = new AllSchoolClassesViewModel();
                viewModel.RequestSwitchWorkspace += OnRequestSwitchWorkspace;
                viewModels.Add(viewModel);
            }

            await ShowWorkspaceAsync(viewModel);
        }

        public async void ShowAllStudents()
        {
            if (ActiveWorkspaceViewModel is AllStudentsViewModel)
            {
                return;
            }

            // Where followed by FirstOrDefault gives the same result as FirstOrDefault with the
            // predicate.
            AllStudentsViewModel viewModel = (AllStudentsViewModel)viewModels.Where(w => w is AllStudentsViewModel).FirstOrDefault();
            if (viewModel == null)
            {
                viewModel = new AllStudentsViewModel();
                viewModel.RequestSwitchWorkspace += OnRequestSwitchWorkspace;
                viewModels.Add(viewModel);
            }

            await ShowWorkspaceAsync(viewModel);
        }

        public async void ShowJudgements()
        {
            if (ActiveWorkspaceViewModel is JudgementsViewModel)
            {
                return;
            }

            JudgementsViewModel viewModel = (JudgementsViewModel)viewModels.Where(w => w is JudgementsViewModel).FirstOrDefault();
            if (viewModel == null)
            {
                viewModel = new JudgementsViewModel();
                viewModel.RequestSwitchWorkspace += OnRequestSwitchWorkspace;
                viewModels.Add(viewModel);
            }

            await ShowWorkspaceAsync(viewModel);
        }

        private async void ShowTransition(object parameter)
        {
            if (ActiveWorkspaceViewModel is TransitionViewModel)
            {
                return;
            }

            TransitionViewModel viewModel = (TransitionViewModel)viewModels.FirstOrDefault(w => w is TransitionViewModel);
            if (viewModel == null)
            {
                viewModel = new TransitionViewModel();
                viewModel.RequestSwitchWorkspace += OnRequestSwitchWorkspace;
                viewModels.Add(viewModel);
            }

            await ShowWorkspaceAsync(viewModel);
        }

        private async void ShowAttachment(object parameter)
        {
            if (ActiveWorkspaceViewModel is AttachmentViewModel)
            {
                return;
            }

            AttachmentViewModel viewModel = (AttachmentViewModel)viewModels.FirstOrDefault(w => w is AttachmentViewModel);
            if (viewModel == null)
            {
                viewModel = new AttachmentViewModel();
                viewModel.RequestSwitchWorkspace += OnRequestSwitchWorkspace;
                viewModels.Add(viewModel);
            }

            await ShowWorkspaceAsync(viewModel);
        }

        // Um den Laufbahnbericht zu starten
        private async void ShowAllReferences(object parameter)
        {
            if (ActiveWorkspaceViewModel is AllReferencesViewModel)
            {
                return;
            }

            // Es macht keinen Sinn, die Laufbahn anzuzeigen, wenn keine höhere Klasse als Klasse 2 vorhanden ist.
            // Daher prüfen wir die Klassenliste.
            // Wenn die Laufbahn ausdrücklich von woanders (TransitionView) aufgerufen wird, dann soll sie auf jeden Fall erscheinen.
            if (SchoolClass.Repository.Any(c => (c.ClassYear ?? 0) >= 3) || parameter != null)
            {
                // A non-null parameter bypasses the class-year check. Load passes true when
                // restoring this workspace, so a restored career view opens even without a class
                // of year 3 or higher. A null ClassYear counts as 0.
                AllReferencesViewModel viewModel = (AllReferencesViewModel)viewModels.Where(w => w is AllReferencesViewModel).FirstOrDefault();
                if (viewModel == null)
                {
                    viewModel = new AllReferencesViewModel();
                    viewModel.RequestSwitchWorkspace += OnRequestSwitchWorkspace;
                    viewModels.Add(viewModel);
                }

                if (!Framework.Registration.VerifyReferenceModule())
                {
                    string message = "Die Laufbahn wurde bisher nicht registriert und läuft daher als Demoversion.";
                    Dialog.ShowInfoTopMost("Sie arbeiten mit einer Demoversion der Laufbahn", message + " Als Einschränkung wird jeder zur Laufbahn gehörige Druck mit einem Wasserzeichen versehen.");
                }

                await ShowWorkspaceAsync(viewModel);
            }
            else
            {
                Dialog.ShowInfo("Es ist kein Schüler mit einem Jahrgang von 3 oder höher vorhanden");
            }
        }

        /// <summary>
        /// An active grades overview showing the "Fehlzeiten" view is passed to ShowWorkspaceAsync
        /// again; any other active grades view stops here.
        /// </summary>
        private async void ShowStudentGrades(object parameter)
        {
            // Die Notenübersicht wird neu angezeigt, wenn sie noch nicht aktiv ist oder gerade die Fehlzeiten zeigt.
            if (ActiveWorkspaceViewModel is StudentGradesViewModel model && model.CurrentView != "Fehlzeiten")
            {
                return;
            }

            // Applies the same class-year gate as the career workspace, including the bypass for a
            // non-null parameter.
            if (SchoolClass.Repository.Any(c => (c.ClassYear ?? 0) >= 3) || parameter != null)
            {
                var viewModel = (StudentGradesViewModel)viewModels.FirstOrDefault(w => w is StudentGradesViewModel);
                if (viewModel == null)
                {
                    viewModel = new StudentGradesViewModel();
                    viewModel.RequestSwitchWorkspace += OnRequestSwitchWorkspace;
                    viewModels.Add(viewModel);
                }

                await ShowWorkspaceAsync(viewModel);
            }
            else
            {
                Dialog.ShowInfo("Es ist kein Schüler mit einem Jahrgang von 3 oder höher vorhanden");
            }
        }

        private async void ShowPivot(object parameter)
        {
            if (ActiveWorkspaceViewModel is PivotViewModel)
            {
                return;
            }

            var viewModel = (PivotViewModel)viewModels.FirstOrDefault(w => w is PivotViewModel);
            if (viewModel == null)
            {
                viewModel = new PivotViewModel();
                viewModel.RequestSwitchWorkspace += OnRequestSwitchWorkspace;
                viewModels.Add(viewModel);
            }

            await ShowWorkspaceAsync(viewModel);
        }

        private async void ShowTextModules()
        {
            if (ActiveWorkspaceViewModel is TextModulesViewModel)
            {
                return;
            }

            TextModulesViewModel viewModel = (TextModulesViewModel)viewModels.Where(w => w is TextModulesViewModel).FirstOrDefault();

            if (viewModel == null)
            {
                viewModel = new TextModulesViewModel(this);
                viewModel.RequestSwitchWorkspace += OnRequestSwitchWorkspace;
                viewModels.Add(viewModel);
            }

            await ShowWorkspaceAsync(viewModel);
        }

        private async void ShowCalendar()
        {
            if (ActiveWorkspaceViewModel is CalendarViewModel)
            {
                return;
            }

            // The calendar and subject-assignment view models are not subscribed to
            // RequestSwitchWorkspace, so a switch request they raise reaches no handler here.
            CalendarViewModel viewModel = (CalendarViewModel)viewModels.Where(w => w is CalendarViewModel).FirstOrDefault();
            if (viewModel == null)
            {
                viewModel = new CalendarViewModel();
                viewModels.Add(viewModel);
            }

            await ShowWorkspaceAsync(viewModel);
        }

        private async void ShowSubjectAssignment()
        {
            if (ActiveWorkspaceViewModel is SubjectAssignmentViewModel)
            {
                return;
            }

            SubjectAssignmentViewModel viewModel = (SubjectAssignmentViewModel)viewModels.Where(w => w is SubjectAssignmentViewModel).FirstOrDefault();
            if (viewModel == null)
            {
                viewModel = new SubjectAssignmentViewModel();
                viewModels.Add(viewModel);
            }

            await ShowWorkspaceAsync(viewModel);
        }

        /// <summary>
        /// Starts the helper program under Bin in the root folder. Only a Win32Exception, as thrown
        /// for a missing or unlaunchable file, is turned into a message.
        /// </summary>
        private void StartRemoteAssistant(object parameter)
        {
            string filePath = Path.Combine(Folder.Root, "Bin\\TeamViewerQS.exe");
            try
            {
                Process.Start(filePath);
            }
            catch (Win32Exception ex)
            {
                Dialog.ShowError("TeamViewer konnte nicht gestartet werden", Strings.ErrorRetry, ex);
            }
        }

        /// <summary>
        /// Each call creates a new export view model and does not add it to viewModels, yet its
        /// view is still cached in views under that instance. On RequestClose the previously active
        /// workspace is shown again, if there was one.
        /// </summary>
        private async void ShowExportModule(object parameter)
        {
            if (ActiveWorkspaceViewModel is ExportViewModel)
            {
                return;
            }

            var old = ActiveWorkspaceViewModel;
            var viewModel = new ExportViewModel();
            if (old != null)
            {
                viewModel.RequestClose += async (s, e) => await ShowWorkspaceAsync(old);
            }
            await ShowWorkspaceAsync(viewModel);
        }

        private async void ShowImportModule(object parameter)
        {
            if (ActiveWorkspaceViewModel is ImportViewModel)
            {
                return;
            }

            var last = ActiveWorkspaceViewModel;

            // Reuses the folder stored under the export view model's key; a missing or deleted
            // folder falls back to the documents folder.
            string initialDirectory = (string)AppConfig.GetValue("ExportViewModel.InitialDirectory");

            if (initialDirectory == null || !Directory.Exists(initialDirectory))
            {
                initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog()
            {
                Title = "Auswahl der Datei",
                InitialDirectory = initialDirectory,
                Filter = "TLH to Go (*.ttgexp)|*.ttgexp",
                DefaultExt = ".ttgexp"
            };

            // Cancelling returns without touching the active workspace.
            if (dialog.ShowDialog() == false)
            {
                return;
            }

            bool result;
            // The constructor reports through the out flag whether the file could be opened; on
            // false the active workspace stays.
            ImportViewModel viewModel = new ImportViewModel(dialog.FileName, out result);
            if (!result)
            {
                return;
            }

            if (last != null)
            {
                viewModel.RequestClose += async (s, e) => await ShowWorkspaceAsync(last);
            }
            await ShowWorkspaceAsync(viewModel);
        }

        /// <summary>
        /// Unlocks the school's Teamwork access, downloads every pending file, decrypts each one
        /// into the Noon folder and then lets the user pick a file to import. A newly created
        /// account only gets a confirmation, and the method ends there.
        /// </summary>
        private async void ShowTeamworkImportModule(object parameter)
        {
            // Prüfen, ob die Schule mit einem Teamworkkonto verbunden ist.
            // Wenn bereits ein Konto besteht, dann das verwenden.
            // Ansonsten:
            // Schulnummer und Keycode übernehmen wie im Backup-Dialog auch.

            if (ActiveWorkspaceViewModel is ImportViewModel)
            {
                return;
            }
            var lastViewModel = ActiveWorkspaceViewModel;

            // Missing settings become empty strings, so the server calls always receive non-null
            // values.
            string schoolNumber = (string)Setting.Get("School.Number") ?? "";
            string registrationKey = (string)Setting.Get("School.RegistrationKey") ?? "";

            // If unlocking fails, nothing more happens here; a null identity also ends the method.
            if (await NoonService.UnlockSchoolAsync(schoolNumber, registrationKey))
            {
                Noon.Engine.Core.NoonPrivateIdentity identity = await NoonService.LoadOrCreateAccountAsync(schoolNumber, registrationKey);
                if (identity == null)
                {
                    return;
                }

                if (identity.IsNew)
                {
                    Dialog.ShowInfo("Das Konto wurde angelegt");
                    return;
                }

                // The finally block ends the progress display on every exit, including the early
                // returns after a failed server response.
                try
                {
                    MainWindow.BeginProgress("Neue Dateien werden gesucht...");
                    NoonSelectAccountsViewModel selectAccountsViewModel = new NoonSelectAccountsViewModel();
                    await selectAccountsViewModel.LoadUsers();

                    NoonServer server = new NoonServer();
                    // The file count is fetched once. The loop then calls DownloadFirstFileAsync
                    // that many times without passing an index or position.
                    NoonServerResponse<int> countResponse = await server.GetFileCountAsync(schoolNumber, registrationKey, identity.GetPublicBlob());
                    if (countResponse.Code != NoonServerResponseCode.OK)
                    {
                        NoonService.HandleFailure(countResponse);
                        return;
                    }

                    int fileCount = countResponse.Result;

                    for (int fileIndex = 0; fileIndex < fileCount; fileIndex++)
                    {
                        MainWindow.BeginProgress($"Datei {fileIndex + 1} von {fileCount} wird synchronisiert...", 100);

                        // Progress<int> reports download percentages to ShowDownloadProgress; the
                        // bar for each file was started with a maximum of 100.
                        NoonServerResponse<IDictionary<string, byte[][]>> fileResponse = await server.DownloadFirstFileAsync(schoolNumber, registrationKey, identity.GetPublicBlob(), new Progress<int>(ShowDownloadProgress));
                        if (fileResponse.Code != NoonServerResponseCode.OK)
                        {
                            NoonService.HandleFailure(fileResponse);
                            return;
                        }

                        foreach (string identifier in fileResponse.Result.Keys)
                        {
                            // Each entry holds the sender's public key at index 0, the encrypted
                            // key at index 1 and the encrypted payload at index 3; index 2 is not
                            // read. The key is decrypted with the school's own identity and then
                            // used to AES-decrypt the payload.
                            byte[][] fileData = fileResponse.Result[identifier];
                            byte[] foreignPublicKey = fileData[0];
                            byte[] foreignKey = fileData[1];
                            byte[] foreignData = fileData[3];

                            byte[] key = identity.Decrypt(foreignKey);
                            byte[] clear = Noon.Engine.Encryption.Cipher.AesDecrypt(foreignData, key);

                            // The sender is named by matching its public key byte-for-byte against
                            // the loaded accounts; without a match the file is stored under a
                            // placeholder name.
                            string accountName = selectAccountsViewModel.Accounts.Where((k) => k.Object.Value.SequenceEqual(foreignPublicKey)).Select((k) => k.Object.Key).FirstOrDefault() ?? "Unbekannter Absender";
                            string fileName = Path.Combine(Folder.Noon, CleanFileName(accountName) + ".ttgexp");

                            // Avoids overwriting files. If name.ttgexp exists, the next tries are
                            // "name (2).ttgexp", then "name (3).ttgexp" and so on, because count
                            // starts at 1 and is incremented before use.
                            int count = 1;
                            while (File.Exists(fileName))
                            {
                                fileName = Path.Combine(Folder.Noon, CleanFileName(accountName) + " (" + (++count) + ").ttgexp");
                            }

                            File.WriteAllBytes(fileName, clear);
                        }
                    }
                }
                finally
                {
                    MainWindow.EndProgress();
                }

                // Jetzt sind alle verfügbaren Dateien im Ordner ABLAGE vorhanden.
                NoonSelectFileViewModel selectNoonFileViewModel = new NoonSelectFileViewModel();
                NoonSelectFileView view = new NoonSelectFileView();
                selectNoonFileViewModel.LoadFiles();

                // When the folder holds no files, an info message is shown instead of the chooser.
                if (selectNoonFileViewModel.Files.Count > 0)
                {
                    // Only the accept button imports. The import then opens like ShowImportModule
                    // and, on close, returns to the workspace that was active before this command.
                    ChildWindow window = new ChildWindow(selectNoonFileViewModel, view, "Übernehmen", "Nicht übernehmen",  async result =>
                    {
                        if (result == true)
                        {
                            var file = selectNoonFileViewModel.SelectedFile.Value;

                            bool success;
                            ImportViewModel viewModel = new ImportViewModel(file.Value, out success);
                            if (!success)
                            {
                                return;
                            }

                            if (lastViewModel != null)
                            {
                                viewModel.RequestClose += async (s, e) => await ShowWorkspaceAsync(lastViewModel);
                            }
                            await ShowWorkspaceAsync(viewModel);
                        }
                    });

                    window.ShowModal();
                }
                else
                {
                    Dialog.ShowInfo("Es sind keine Dateien zur Übernahme vorhanden");
                }
            }
        }

        /// <summary>
        /// Sends each progress value through the main window's dispatcher so SetProgressValue runs
        /// on the UI thread.
        /// </summary>
        private void ShowDownloadProgress(int value)
        {
            MainWindow.Instance.Dispatcher.Invoke(() => MainWindow.SetProgressValue(value));
        }

        /// <summary>
        /// Splits at invalid file-name characters and rejoins with underscores, so each invalid
        /// character becomes one underscore: "A:?B" becomes "A__B".
        /// </summary>
        private static string CleanFileName(string fileName)
        {
            return string.Join("_", fileName.Split(Path.GetInvalidFileNameChars()));
        }

        /// <summary>
        /// Switches first, then marks the matching navigation entry. Entries are found by the exact
        /// titles from CreateCommands, and any other workspace clears the marker.
        /// </summary>
        private async void OnRequestSwitchWorkspace(object sender, SwitchWorkspaceEventArgs e)
        {
            await ShowWorkspaceAsync(e.ViewModel);

            // Befehlseinträge aus der Workspaceliste suchen, um die Markierung zu setzen.
            // Das kann man wahrscheinlich anders lösen, aber es funktioniert ganz gut.
            if (e.ViewModel is Noon.NoonViewModel)
            {
                ActiveWorkspaceCommand = Commands.FirstOrDefault(c => c.Title == "Teamwork");
            }
            else if (e.ViewModel is AllSchoolClassesViewModel)
            {
                ActiveWorkspaceCommand = Commands.FirstOrDefault(c => c.Title == "Klassen");
            }
            else if (e.ViewModel is AllStudentsViewModel)
            {
                ActiveWorkspaceCommand = Commands.FirstOrDefault(c => c.Title == "Schüler");
            }
            else if (e.ViewModel is TextModulesViewModel)
            {
                ActiveWorkspaceCommand = Commands.FirstOrDefault(c => c.Title == "Textbausteine");
            }
            else if (e.ViewModel is ReportCardViewModel)
            {
                ActiveWorkspaceCommand = Commands.FirstOrDefault(c => c.Title == "Zeugnis");
            }
            else
            {
                ActiveWorkspaceCommand = null;
            }
        }

        /// <summary>
        /// Restores the last workspace from the stored title; documentation, records and attachment
        /// titles map to the report card instead. Execute(true) passes a non-null parameter, which
        /// lets gated workspaces open. If anything throws, the stored title is removed and saved
        /// before rethrowing, so a workspace that fails to open is not restored on the next start.
        /// </summary>
        public void Load()
        {
            try
            {
                UpdateLicense();
                    
                RaisePropertyChanged("IsCheckedReportMode12");
                RaisePropertyChanged("IsCheckedReportMode34");

                string title = (string)AppConfig.GetValue("MainWindowViewModel.ActiveWorkspaceTitle");
                if (title == "Dokumentation" || title == "Beratungsprotokoll" || title == "Anhang zum Zeugnis")
                {
                    title = "Zeugnis";
                }

                CommandViewModel entry = Commands.FirstOrDefault(c => c.Title == title);
                if (entry != null)
                {
                    entry.Command.Execute(true);
                    ActiveWorkspaceCommand = entry;
                }

                // While a Note.rtf exists in the data folder, it is opened in WordPad on every
                // start; a launch failure only shows an error.
                string notePath = Path.Combine(Folder.DynamicData, "Note.rtf");
                if (File.Exists(notePath))
                {
                    try
                    {
                        Process.Start("Wordpad.exe", "\"" + notePath + "\"");
                    }
                    catch (Exception ex)
                    {
                        Dialog.ShowError("Wordpad konnte nicht gestartet werden", Strings.ErrorRetry, ex);
                    }
                }
            }
            catch (Exception)
            {
                // The inner catch ignores failures while cleaning the config, so the exception
                // rethrown is the original one.
                try
                {
                    AppConfig.RemoveKey("MainWindowViewModel.ActiveWorkspaceTitle");
                    AppConfig.Save();
                }
                catch { }
                throw;
            }
        }

        /// <summary>
        /// Persists the active workspace and global state. Unlike ShowWorkspaceAsync, it ignores
        /// the Save results, so a failed workspace save does not stop the remaining steps. The
        /// title is written only when a navigation entry is marked; otherwise the earlier stored
        /// title stays.
        /// </summary>
        public async Task SaveAsync()
        {
            var persistent = ActiveWorkspaceViewModel as IPersistent;
            persistent?.Save();
            var asyncPersist = ActiveWorkspaceViewModel as IAsyncPersistent;
            if (asyncPersist != null)
            {
                await asyncPersist.SaveAsync();
            }
            Data.Active.Save();
            RecentlyUsed.Save();
            AppConfig.SaveWindowState(MainWindow.Instance);
            if (ActiveWorkspaceCommand != null)
            {
                AppConfig.SetValue("MainWindowViewModel.ActiveWorkspaceTitle", ActiveWorkspaceCommand.Title);
            }
            AppConfig.Save();
        }

        private void ShowAbout(object parameter)
        {
            AboutViewModel viewModel = new AboutViewModel();
            AboutView view = new AboutView();
            var window = new ChildWindow(viewModel, view, Strings.Ok);
            window.ShowModal();
        }

        private void ShowRegistration(object parameter)
        {
            OrderViewModel viewModel = new OrderViewModel();
            viewModel.Load();
            OrderView view = new OrderView();
            ChildWindow window = new ChildWindow(viewModel, view, Strings.Close, null, result => viewModel.Save());
            window.ShowModal();
        }

        /// <summary>
        /// A personal license is shown by its owner and any other type by its school name, and only
        /// when the license has at least one module. A null license, or one without modules, shows
        /// the demo label.
        /// </summary>
        private void UpdateLicense()
        {
            string schoolType = Schools.GetSchoolTypeName();
            CurrentSchoolType = schoolType;

            var license = Framework.Registration.GetCurrentLicense();
            if (license != null)
            {
                var owner = license.Type == LicenseType.Personal ? license.Owner : license.SchoolName;
                if (license.HasAnyModule)
                {
                    LicenseHolder = string.Format("Registriert für {0}", owner);
                    return;
                }
            }
            LicenseHolder = "Demoversion";
        }

        /// <summary>
        /// Exports all data to a temporary sync file, starts the stationary installation with /sync
        /// and then closes this application. When IsMark is set, the running assembly's own file is
        /// started; otherwise the executable is found through the install location in the 32-bit
        /// uninstall registry view. A missing registry entry or executable stops with a message
        /// before anything is exported.
        /// </summary>
        private void Sync(object parameter)
        {
            string installLocation = null;
            string exePath;
            if (JalbebexApplication.IsMark)
            {
                // Im Fall der Staging-Version wurde TTG auf einem Server gestartet (im Programmordner der letzten Version)
                // Im Fall des Updateservers befindet sich die Datei im gleichen Ordner wie die gerade laufende EXE-Datei.
                exePath = Assembly.GetExecutingAssembly().Location;
            }
            else
            {
                // Only this branch sets installLocation. On the IsMark path it stays null, and the
                // process is started with a null working directory.
                using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                {
                    var subkeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{07360b32-f7e8-4d48-88d1-419f598bd076}";
                    RegistryKey subkey = key.OpenSubKey(subkeyPath);
                    if (subkey != null)
                    {
                        installLocation = (string)subkey.GetValue("InstallLocation");
                    }
                }

                if (installLocation == null)
                {
                    Dialog.ShowInfo("Es wurde keine stationäre Installation für die Synchronisation gefunden");
                    return;
                }

                exePath = Path.Combine(installLocation, "TLH to Go starten.exe");
            }
            
            if (!File.Exists(exePath))
            {
                Dialog.ShowInfo("Es wurde keine stationäre Installation für die Synchronisation gefunden");
                return;
            }

            // Die stationäre Datenbank kann vollständig durch die mobile ersetzt werden. Dabei geht aber Dropbox, die Freischaltung und der Fotoordner verloren.
            // Die sinnvollste Variante ist ein kompletter Export aller Felder in einem Rutsch. Diese Datei kann dann beim mobilen Teamleiter importiert werden.

            ExportViewModel viewModel = new ExportViewModel()
            {
                ExportPicture = true, 
                ExportNotes = true, 
                ExportDocumentation =true, 
                ExportRecord = true, 
                ExportReport = true
            };

            // Every student in the selection is ticked, so the export covers all students.
            foreach (HierarchicalWrapper<object> c in viewModel.SelectionViewModel.Students)
            {
                c.IsSelected = true;
            }

            // The export always goes to the same file under the local app data Temp folder and
            // overwrites an earlier sync file; the folder is created when missing.
            string exportPath = Path.Combine(Folder.LocalAppData, "Temp\\Sync.ttgexp");
            string exportFolder = Path.GetDirectoryName(exportPath);
            if (!Directory.Exists(exportFolder))
            {
                Directory.CreateDirectory(exportFolder);
            }

            using (new WaitDialog("Die Synchronisation wird vorbereitet..."))
            {
                // The export runs synchronously while the wait dialog is shown, with the target
                // path as the command parameter.
                viewModel.StartExportCommand.Execute(exportPath); 
            }

            ProcessStartInfo info = new ProcessStartInfo()
            {
                UseShellExecute = true,
                WorkingDirectory = installLocation,
                FileName = exePath,
                Arguments = "/sync"
            };

            try
            {
                Process.Start(info);
                MainWindow.Instance.Tag = true;
                MainWindow.Instance.Close();
            }
            catch (Win32Exception ex)
            {
                Event.LogException(ex);
                Dialog.ShowInfo("Die Synchronisation ist fehlgeschlagen");
                // If the other installation cannot start, the prepared sync file is deleted;
                // failures while deleting are only logged.
                try {
                    File.Delete(exportPath);
                }
                catch (Exception ex2)
                {
                    Event.LogException(ex2);
                }
            }
        }

        /// <summary>
        /// The view model is saved whenever the dialog closes, however it was closed.
        /// </summary>
        private void AutoUpdate(object parameter)
        {
            AutoUpdateViewModel viewModel = new AutoUpdateViewModel();
            viewModel.Load();

            AutoUpdateView view = new AutoUpdateView();

            Action<bool?> resultAction = result => { viewModel.Save(); };

            ChildWindow window = new ChildWindow(viewModel, view, Strings.Close, windowClosed: resultAction);
            window.ShowModal();
        }

        /// <summary>
        /// Opens the change log page in the default browser through the shell; a Win32Exception
        /// means no handler could be started.
        /// </summary>
        private void ShowChangeLog(object parameter)
        {
            try
            {
                Process.Start(new ProcessStartInfo("http://updateinfo.example") { UseShellExecute = true });
            }
            catch (Win32Exception ex)
            {
                Dialog.ShowError("Der Browser konnte nicht gestartet werden", "Vergewissern Sie sich, dass auf dieserm Computer ein Browser installiert ist und dass dieser als Standardprogramm für Webseiten eingestellt ist.", ex);
            }
        }

        /// <summary>
        /// Formats one value as a CSV field; null gives an empty field. GUIDs and ints are
        /// converted explicitly, dates use the current culture's "g" pattern, and bools become -1
        /// and 0. Other types use ToString. Quotes are doubled, and the field is wrapped in quotes
        /// when it contains a comma, line break or quote: He said "hi" becomes "He said ""hi""".
        /// </summary>
        private string PrepareCsvValue(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            string result = null;
            Type type = value.GetType();

            if (type == typeof(Guid) || type == typeof(Guid?))
            {
                result = ((Guid)value).ToString();
            }
            if (type == typeof(int) || type == typeof(int?))
            {
                result = ((int)value).ToString();
            }
            if (type == typeof(bool) || type == typeof(bool?))
            {
                result = (bool)value ? "-1" : "0";
            }
            if (type == typeof(DateTime) || type == typeof(DateTime?))
            {
                result = ((DateTime)value).ToString("g");
            }
            if (type == typeof(double) || type == typeof(double?))
            {
                result = ((double)value).ToString("G");
            }
            if (type == typeof(float) || type == typeof(float?))
            {
                result = ((float)value).ToString("G");
            }
            if (type == typeof(decimal) || type == typeof(decimal?))
            {
                result = ((decimal)value).ToString("G");
            }
            // Byte arrays become Base64, so binary content fits into a text field.
            if (type == typeof(byte[]))
            {
                result = Convert.ToBase64String((byte[])value);
            }
            if (type == typeof(string))
            {
                result = (string)value;
            }
            if (result == null)
            {
                result = value.ToString();
            }

            // Quotes are doubled before the check, so any value containing a quote is always
            // wrapped. Numbers formatted with a comma decimal separator, such as 1,5, are wrapped
            // as well.
            result = result.Replace("\"", "\"\"");
            if (result.Any(c => c == ',' || c == '\r' || c == '\n' || c == '"'))
            {
                return "\"" + result + "\"";
            }
            return result;
        }

        /// <summary>
        /// Writes one CSV row per student under a header of translated field names. The field order
        /// comes from the first student's dynamic member names and is used for every row, so all
        /// rows share one column order. Without students the method returns before showing any
        /// dialog.
        /// </summary>
        private void ExportAll(object parameter)
        {
            try
            {
                StudentDataCollection studentData = new StudentDataCollection(Student.Repository.Select(s => new StudentData(s)));
                if (studentData.Count == 0)
                {
                    return;
                }

                Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog()
                {
                    Filter = "CSV-Datei (*.csv)|*.csv",
                    FilterIndex = 1,
                    AddExtension = true
                };

                if (dialog.ShowDialog() != true)
                {
                    return;
                }

                // The maximum is the student count plus 2: one step when the file opens, one after
                // the header and one per student. Three students give 5 steps.
                MainWindow.BeginProgress("Die CSV-Datei wird erstellt...", studentData.Count + 2);
                try
                {
                    int progress = 0;
                    using (StreamWriter writer = File.CreateText(dialog.FileName))
                    {
                        MainWindow.SetProgressValue(++progress);
                        List<string> fieldNames = studentData.First().GetDynamicMemberNames().ToList();
                        for (int index = 0; index < fieldNames.Count; index++)
                        {
                            string fieldName = fieldNames[index];
                            string translatedName = studentData.GetTranslatedFieldName(fieldName);
                            writer.Write(PrepareCsvValue(translatedName));
                            // Fields are separated by commas and each row ends in CR LF.
                            writer.Write((index + 1 < fieldNames.Count) ? "," : "\r\n");
                        }
                        MainWindow.SetProgressValue(++progress);

                        foreach (StudentData student in studentData)
                        {
                            for (int index = 0; index < fieldNames.Count; index++)
                            {
                                string fieldName = fieldNames[index];
                                // Values are read by name through the indexer, so every student
                                // must offer the member names taken from the first one.
                                object propertyValue = student[fieldName];
                                writer.Write(PrepareCsvValue(propertyValue));
                                writer.Write((index + 1 < fieldNames.Count) ? "," : "\r\n");
                            }
                            MainWindow.SetProgressValue(++progress);
                        }
                    }

                    Dialog.ShowInfo("Die CSV-Datei wurde erfolgreich erstellt");
                }
                catch (UnauthorizedAccessException ex)
                {
                    Event.LogException(ex);
                    // Other exceptions, such as IO errors, are not caught here; they leave the
                    // method after the finally block has ended the progress display.
                    Dialog.ShowError("Die CSV-Datei konnte nicht erstellt werden", "Möglicherweise haben Sie nicht die nötigen Berechtigungen, um in dem gewählten Ordner zu speichern.");
                }
            }
            finally
            {
                MainWindow.EndProgress();
            }
        }
    }
}
