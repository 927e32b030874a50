/*
 * Manages a one-off import of selected data from a NoonFile. The constructor wraps the file's
 * classes, students, subjects, text modules and templates in a DataSelectionViewModel, where the
 * user ticks items and picks an import mode through boolean flags. ShowPreview turns the selection
 * and the mode into an ImportPreviewViewModel. StartImportInternal confirms a full import and
 * creates a backup. It then merges the selected subjects into the repository on a background
 * thread and hands the rest of the work to the file's own ImportViewModel command. IsImporting and
 * IsPreviewVisible drive which commands can run.
 */
using Jalbebex.Rescue;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.DataAccessLayer;
using Jalbebex.Ttg.Dialogs.ViewModels;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Noon.Details;
using Jalbebex.Ttg.Noon.Transfer;
using Jalbebex.Ttg.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Jalbebex.Ttg.Noon.Activities
{
    public sealed class ManualImportViewModel : ActivityViewModel
    {
        private readonly ChooseImportViewModel parent;
        /// <summary>
        /// Source of all selectable data, and owner of the ImportViewModel whose StartImportCommand
        /// performs everything except the subject merge done here.
        /// </summary>
        private readonly NoonFile file;
        private ICommand showPreviewCommand;
        private ICommand hidePreviewCommand;
        private ICommand startImportCommand;
        private bool isImportReferencesEnabled;
        private bool isImportReportEnabled;
        private bool isImportDocumentationEnabled;
        private bool isImportRecordEnabled;
        /// <summary>
        /// Mode flags. ShowPreview tests them in the order Full, Update1, Update2, so if several
        /// are true the last one tested wins. The constructor starts with IsOnlyNewImport set.
        /// </summary>
        private bool isOnlyNewImport;
        private bool isUpdate1Import;
        private bool isUpdate2Import;
        private bool isFullImport;
        private bool isPreviewVisible;
        private bool isImporting;
        private ImportPreviewViewModel preview;

        public ManualImportViewModel(ChooseImportViewModel parent, NoonFile file)
        {
            this.parent = parent;
            this.file = file;
            // DataSelection must exist before ShowSubjectsDetailViewModel runs, because that
            // method searches its categories.
            DataSelection = new DataSelectionViewModel(file.SchoolClasses, file.Students, file.Subjects, file.TextModules, file.Templates);
            ShowSubjectsDetailViewModel();
            Title = "Einzelübernahme";
            IsOnlyNewImport = true;
        }

        public DataSelectionViewModel DataSelection { get; private set; }

        /// <summary>
        /// Replaced with a fresh instance on every ShowPreview call. It is set only inside this
        /// class.
        /// </summary>
        public ImportPreviewViewModel Preview
        {
            get { return preview; }
            private set
            {
                if (preview != value)
                {
                    preview = value;
                    RaisePropertyChanged("Preview");
                }
            }
        }

        /// <summary>
        /// Gates both preview commands: CanShowPreview needs it false, and CanHidePreview returns
        /// it directly.
        /// </summary>
        public bool IsPreviewVisible
        {
            get { return isPreviewVisible; }
            set
            {
                if (isPreviewVisible != value)
                {
                    isPreviewVisible = value;
                    RaisePropertyChanged("IsPreviewVisible");
                }
            }
        }

        /// <summary>
        /// True while StartImportInternal works. It disables StartImportCommand and the preview
        /// command.
        /// </summary>
        public bool IsImporting
        {
            get { return isImporting; }
            set
            {
                if (isImporting != value)
                {
                    isImporting = value;
                    RaisePropertyChanged("IsImporting");
                }
            }
        }

        /// <summary>
        /// Of the four content flags, only IsImportReportEnabled is read in this class. It makes
        /// the background import select the checked report templates first.
        /// </summary>
        public bool IsImportReferencesEnabled
        {
            get { return isImportReferencesEnabled; }
            set
            {
                if (isImportReferencesEnabled != value)
                {
                    isImportReferencesEnabled = value;
                    RaisePropertyChanged("IsImportReferencesEnabled");
                }
            }
        }

        public bool IsImportDocumentationEnabled
        {
            get { return isImportDocumentationEnabled; }
            set
            {
                if (isImportDocumentationEnabled != value)
                {
                    isImportDocumentationEnabled = value;
                    RaisePropertyChanged("IsImportDocumentationEnabled");
                }
            }
        }

        public bool IsImportRecordEnabled
        {
            get { return isImportRecordEnabled; }
            set
            {
                if (isImportRecordEnabled != value)
                {
                    isImportRecordEnabled = value;
                    RaisePropertyChanged("IsImportRecordEnabled");
                }
            }
        }

        public bool IsImportReportEnabled
        {
            get { return isImportReportEnabled; }
            set
            {
                if (isImportReportEnabled != value)
                {
                    isImportReportEnabled = value;
                    RaisePropertyChanged("IsImportReportEnabled");
                }
            }
        }

        public bool IsOnlyNewImport
        {
            get { return isOnlyNewImport; }
            set
            {
                if (isOnlyNewImport != value)
                {
                    isOnlyNewImport = value;
                    RaisePropertyChanged("IsOnlyNewImport");
                }
            }
        }

        public bool IsUpdate1Import
        {
            get { return isUpdate1Import; }
            set
            {
                if (isUpdate1Import != value)
                {
                    isUpdate1Import = value;
                    RaisePropertyChanged("IsUpdate1Import");
                }
            }
        }

        public bool IsUpdate2Import
        {
            get { return isUpdate2Import; }
            set
            {
                if (isUpdate2Import != value)
                {
                    isUpdate2Import = value;
                    RaisePropertyChanged("IsUpdate2Import");
                }
            }
        }

        public bool IsFullImport
        {
            get { return isFullImport; }
            set
            {
                if (isFullImport != value)
                {
                    isFullImport = value;
                    RaisePropertyChanged("IsFullImport");
                }
            }
        }

        /// <summary>
        /// Each command is created on first access and cached, so bindings always receive the same
        /// instance.
        /// </summary>
        public ICommand ShowPreviewCommand
        {
            get { return showPreviewCommand ?? (showPreviewCommand = new RelayCommand(ShowPreview, CanShowPreview, null)); }
        }

        public ICommand HidePreviewCommand
        {
            get { return hidePreviewCommand ?? (hidePreviewCommand = new RelayCommand(HidePreview, CanHidePreview, null)); }
        }

        public ICommand StartImportCommand
        {
            get { return startImportCommand ?? (startImportCommand = new RelayCommand(StartImport, CanStartImport, null)); }
        }

        private void HidePreview(object parameter)
        {
            IsPreviewVisible = false;
        }

        private bool CanHidePreview(object parameter)
        {
            return IsPreviewVisible;
        }

        /// <summary>
        /// Sets IsPreviewVisible before any work, so the show command is disabled while the preview
        /// is built.
        /// </summary>
        private async void ShowPreview(object parameter)
        {
            IsPreviewVisible = true;
            try
            {
                // The finally block ends the progress display on every path, including the early
                // return and any exception.
                MainWindow.BeginProgress("Die Vorschau wird erstellt...", 0);
                Preview = new ImportPreviewViewModel(this);
                BusinessObject[] selectedObjects = GetSelectedBusinessObjects().ToArray();
                List<Student> students = selectedObjects.Where(o => o is Student).Cast<Student>().ToList();
                List<Subject> subjects = selectedObjects.Where(o => o is Subject).Cast<Subject>().ToList();
                // School classes come from the selected students, not from selected classes. Three
                // students in two classes give two entries.
                List<SchoolClass> schoolClasses = students.Select(s => s.SchoolClass).Distinct().ToList();
                // Keeps a rating only if its student and its subject are both selected and its
                // subject title matches a subject title already in Subject.Repository. A selected
                // subject with no title match in the repository therefore contributes no ratings.
                List<Rating> ratings = file.ImportViewModel.SelectionViewModel.RatingRepository
                    .Where(r => students.Contains(r.Student)
                                && subjects.Contains(r.Subject)
                                && Subject.Repository.Any(s => s.Title != null && s.Title.Equals(r.Subject.Title)))
                    .ToList();

                // If any of the four lists is empty, no preview is initialized.
                if (schoolClasses.Count == 0 || students.Count == 0 || subjects.Count == 0 || ratings.Count == 0)
                {
                    Dialog.ShowInfo("Für eine Vorschau sind nicht genug Daten vorhanden", null, "Ok", false);
                    return;
                }

                // Defaults give New with Append. Example: IsUpdate2Import alone yields Update with
                // Override, while IsFullImport alone yields Full with Append.
                ImportMode importMode = ImportMode.New;
                UpdateMode updateMode = UpdateMode.Append;
                if (IsFullImport)
                {
                    importMode = ImportMode.Full;
                }
                if (IsUpdate1Import)
                {
                    importMode = ImportMode.Update;
                }
                if (IsUpdate2Import)
                {
                    importMode = ImportMode.Update;
                    updateMode = UpdateMode.Override;
                }

                // Because of the finally below, the progress display stays until this
                // initialization completes or throws.
                await Preview.InitializeAsync(schoolClasses, students, ratings, importMode, updateMode);
            }
            finally
            {
                MainWindow.EndProgress();
            }
        }

        /// <summary>
        /// Returns true only in one of the two update modes, when not importing and no preview is
        /// shown, and when the first category's first group has a selected element. The Count check
        /// guards the Groups[0] access.
        /// </summary>
        private bool CanShowPreview(object parameter)
        {
            if (!IsImporting && !IsPreviewVisible)
            {
                if (IsUpdate1Import || IsUpdate2Import)
                {
                    return DataSelection.Categories[0].Groups.Count > 0 && DataSelection.Categories[0].Groups[0].SelectedElementCount > 0;
                }
            }
            return false;
        }

        public async void StartImport(object parameter)
        {
            await StartImportInternal(parameter);
        }

        /// <summary>
        /// A null parameter means an interactive run with the empty-selection check, the
        /// confirmation, the backup, the progress display and the final dialog. A non-null
        /// parameter skips all of these and runs only the import itself.
        /// </summary>
        public async Task StartImportInternal(object parameter)
        {
            try
            {
                if (parameter == null)
                {
                    // Returning here still runs the outer finally, which resets IsImporting and
                    // re-raises CanExecuteChanged.
                    if (DataSelection.Categories.Sum(c => c.TotalSelectedElementCount) == 0)
                    {
                        Dialog.ShowInfo("Bitte wählen Sie aus, welche Daten übernommen werden sollen", null, "Ok", false);
                        return;
                    }

                    if (IsFullImport)
                    {
                        IEnumerable<Student> selectedStudents = GetSelectedBusinessObjects().OfType<Student>();
                        // Groups the selected students by class. targetGroups holds only classes
                        // that appear here, so the sourceGroups lookup in the loop below cannot
                        // miss.
                        Dictionary<SchoolClass, List<Student>> sourceGroups = selectedStudents
                            .GroupBy(s => s.SchoolClass)
                            .ToDictionary(g => g.Key, g => g.ToList());
                        Dictionary<SchoolClass, List<Student>> targetGroups = Student.Repository
                            .Where(s => sourceGroups.ContainsKey(s.SchoolClass))
                            .GroupBy(s => s.SchoolClass)
                            .ToDictionary(g => g.Key, g => g.ToList());

                        // Counts the students that a full import would drop. Example: a class with
                        // 25 students in the repository and 22 selected adds 3. A class with more
                        // selected students than stored students adds nothing.
                        int deletedCount = 0;
                        foreach (KeyValuePair<SchoolClass, List<Student>> pair in targetGroups)
                        {
                            if (sourceGroups[pair.Key].Count < pair.Value.Count)
                            {
                                deletedCount += pair.Value.Count - sourceGroups[pair.Key].Count;
                            }
                        }

                        // The singular text is chosen for any count of 1 or less, but it is
                        // appended only when deletedCount is greater than 0. A count of zero
                        // therefore adds no suffix to the title.
                        string deletedMessage = deletedCount > 1
                            ? string.Format(": {0} Schüler werden gelöscht", deletedCount)
                            : ": 1 Schüler wird gelöscht";

                        // Only a Negative result cancels. Any other dialog result continues the
                        // import.
                        if (Dialog.ShowProtection(
                                "Komplettübernahme" + (deletedCount > 0 ? deletedMessage : string.Empty),
                                "Ausgewählte Klassen, die bereits in der Datenbank vorhanden sind, werden gelöscht und anschließend auf Basis der Quelldaten neu angelegt. Alle anderen Klassen bleiben unverändert.",
                                "Fortsetzen",
                                "Nicht fortsetzen") == DialogResult.Negative)
                        {
                            return;
                        }
                    }
                }

                // Set before the background work, and the file's command is told to re-query
                // CanExecute so it reflects the busy state.
                IsImporting = true;
                ((RelayCommand)file.ImportViewModel.StartImportCommand).RaiseCanExecuteChanged();

                if (parameter == null)
                {
                    // The backup is taken before any write, and only in interactive runs.
                    Backup.CreateEmergencyBackup(false);
                    MainWindow.BeginProgress("Die Daten werden übernommen...", 0);
                }

                // The work runs off the UI thread. Because of this, the later change to
                // file.IsSelected is marshalled through the dispatcher.
                await Task.Run(() =>
                {
                    if (IsImportReportEnabled)
                    {
                        file.ImportViewModel.SelectionViewModel.SelectCheckedReportTemplates();
                    }

                    // This is a deferred query, so GetSelectedBusinessObjects runs again when the
                    // subject loop enumerates it.
                    IEnumerable<Subject> selectedSubjects = GetSelectedBusinessObjects().OfType<Subject>();
                    bool isMultiUpdate = false;
                    try
                    {
                        // Batched text module updates start only in interactive runs with a text
                        // module selected. isMultiUpdate makes sure EndMultiUpdate is called
                        // exactly when BeginMultiUpdate was.
                        if (parameter == null && GetSelectedBusinessObjects().OfType<TextModule>().Any())
                        {
                            isMultiUpdate = true;
                            TextModule.BeginMultiUpdate();
                        }

                        try
                        {
                            // One connection serves the whole subject loop. The inner finally
                            // closes it even if a save throws, and it is closed before the
                            // delegated import runs.
                            DataAccessManager.Provider.OpenConnection(true);
                            foreach (Subject subject in selectedSubjects)
                            {
                                Subject sourceSubject = subject;
                                // Existing subjects are matched with IsDuplicateOf. A subject with
                                // no match is copied into a new record, and one rating is created
                                // for each student in the repository. With 30 students, that is 30
                                // new ratings.
                                Subject existing = Subject.Repository.FirstOrDefault(s => s.IsDuplicateOf(sourceSubject));
                                if (existing == null)
                                {
                                    existing = Subject.CreateNew(true);
                                    sourceSubject.CopyTo(existing, false, false);
                                    existing.Save();
                                    foreach (Student student in Student.Repository)
                                    {
                                        Rating rating = Rating.CreateNew(student, existing, true);
                                        rating.Save();
                                        student.Ratings.Add(rating);
                                    }
                                    continue;
                                }

                                // For a matching subject, only the fourteen visibility flags, Tags
                                // and Abbreviation are overwritten. All other fields of the stored
                                // subject stay as they are.
                                existing.IsVisible0 = sourceSubject.IsVisible0;
                                existing.IsVisible1 = sourceSubject.IsVisible1;
                                existing.IsVisible2 = sourceSubject.IsVisible2;
                                existing.IsVisible3 = sourceSubject.IsVisible3;
                                existing.IsVisible4 = sourceSubject.IsVisible4;
                                existing.IsVisible5 = sourceSubject.IsVisible5;
                                existing.IsVisible6 = sourceSubject.IsVisible6;
                                existing.IsVisible7 = sourceSubject.IsVisible7;
                                existing.IsVisible8 = sourceSubject.IsVisible8;
                                existing.IsVisible9 = sourceSubject.IsVisible9;
                                existing.IsVisible10 = sourceSubject.IsVisible10;
                                existing.IsVisible11 = sourceSubject.IsVisible11;
                                existing.IsVisible12 = sourceSubject.IsVisible12;
                                existing.IsVisible13 = sourceSubject.IsVisible13;
                                existing.Tags = sourceSubject.Tags;
                                existing.Abbreviation = sourceSubject.Abbreviation;
                                existing.Save();
                            }
                        }
                        finally
                        {
                            DataAccessManager.Provider.CloseConnection();
                        }

                        // Passes this view model as the parameter. If the command throws,
                        // MarkAsImported is skipped, but EndMultiUpdate still runs in the finally
                        // below.
                        file.ImportViewModel.StartImportCommand.Execute(this);
                        file.MarkAsImported();
                    }
                    finally
                    {
                        if (isMultiUpdate)
                        {
                            TextModule.EndMultiUpdate();
                        }
                    }
                });

                // Only interactive runs show the completion message and close this activity.
                if (parameter == null)
                {
                    Dialog.ShowInfo("Die Übernahme der Daten ist abgeschlossen", null, "Ok", false);
                    RaiseRequestClose(null);
                }

                // This code runs on the UI thread after the background task, so it goes through
                // the dispatcher to change file.IsSelected.
                MainWindow.Instance.Dispatcher.Invoke(new Action(() =>
                {
                    file.IsSelected = false;
                }));
            }
            finally
            {
                // Resets the busy state on every exit path, including cancellation and exceptions.
                // The progress display is ended only in interactive runs, the only runs that began
                // one.
                IsImporting = false;
                ((RelayCommand)file.ImportViewModel.StartImportCommand).RaiseCanExecuteChanged();
                if (parameter == null)
                {
                    MainWindow.EndProgress();
                }
            }
        }

        private bool CanStartImport(object parameter)
        {
            return !IsImporting;
        }

        /// <summary>
        /// Walks every category, group and element and keeps selected business objects. It then
        /// removes duplicates by Id, keeping the first occurrence, so an object that is listed and
        /// selected in two groups appears once.
        /// </summary>
        public List<BusinessObject> GetSelectedBusinessObjects()
        {
            List<BusinessObject> result = new List<BusinessObject>();
            foreach (FilterCategory category in DataSelection.Categories)
            {
                foreach (FilterGroup group in category.Groups)
                {
                    foreach (FilterElement element in group.Elements)
                    {
                        if (element.IsSelected && element.Element is BusinessObject)
                        {
                            result.Add((BusinessObject)element.Element);
                        }
                    }
                }
            }
            return result.GroupBy(bo => bo.Id).Select(g => g.First()).ToList();
        }

        /// <summary>
        /// Collects the selected templates in category and group order. Unlike
        /// GetSelectedBusinessObjects, it does not remove duplicates.
        /// </summary>
        public List<TemplateInfo> GetSelectedTemplates()
        {
            List<TemplateInfo> result = new List<TemplateInfo>();
            foreach (FilterCategory category in DataSelection.Categories)
            {
                foreach (FilterGroup group in category.Groups)
                {
                    foreach (FilterElement element in group.Elements)
                    {
                        if (element.IsSelected && element.Element is TemplateInfo)
                        {
                            result.Add((TemplateInfo)element.Element);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Finds the subjects category and its all-subjects group by their exact titles. If either
        /// title is missing, DetailArea is left unchanged.
        /// </summary>
        private void ShowSubjectsDetailViewModel()
        {
            FilterCategory category = DataSelection.Categories.FirstOrDefault(c => c.Title == "Fächer");
            if (category != null)
            {
                FilterGroup group = category.Groups.FirstOrDefault(g => g.Title == "Alle Fächer");
                if (group != null)
                {
                    DataSelection.DetailArea = new SubjectsDetailViewModel(group, true);
                }
            }
        }
    }
}
