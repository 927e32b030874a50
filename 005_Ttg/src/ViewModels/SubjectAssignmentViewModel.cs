/*
 * Presents the program's subjects as two ordered sets, graded subjects and rated subjects, and
 * lets the user reorder, add and remove them. Saving writes each subject's position and the
 * report-card abbreviation setting back to storage. The class-year bounds are read from and
 * written to Setting on every access. Two optional report setups, marked with the RecordReport and
 * MentalProcess tags, create the subjects they need along with a rating for every student. Each of
 * those setup actions makes an emergency backup first, but only once per view-model instance.
 * Every database step opens a connection and closes it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Scheduler.Drawing;
using Jalbebex.Rescue;
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.DataAccessLayer;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Engine.UI.ViewModels;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Framework;

namespace Jalbebex.Ttg.ViewModels
{
    public partial class SubjectAssignmentViewModel : WorkspaceViewModel, IPersistent
    {
        /// <summary>
        /// Holds the grade set at index 0 and the rating set at index 1. It is only exposed through
        /// the read-only SubjectsSets wrapper.
        /// </summary>
        private readonly IList<SubjectsSet> subjectSets;
        /// <summary>
        /// The set selected in the UI. Move, add and remove always act on this set.
        /// </summary>
        private SubjectsSet currentSubjectsSet;
        private Subject currentSubject;
        /// <summary>
        /// Loaded from Setting by Load and written back by Save. Changing it alone does not persist
        /// it.
        /// </summary>
        private bool useRepordCardAbbreviations;

        /// <summary>
        /// Each command is created on first access and cached in its field, so bindings always get
        /// the same instance.
        /// </summary>
        private ICommand moveSubjectUpCommand;
        private ICommand moveSubjectDownCommand;
        private ICommand addSubjectCommand;
        private ICommand removeSubjectCommand;

        /// <summary>
        /// Set after the first emergency backup, so later setup or disable actions on the same
        /// instance skip the backup.
        /// </summary>
        private bool isBackupCreated;

        /// <summary>
        /// These titles never enter the grade set, and Save hides them in every class year.
        /// </summary>
        private readonly string[] notAGrade = new[] { "Versäumniszeit", "Unentschuldigt", "Verspätung" };

        /// <summary>
        /// Builds both sets once from Subject.Repository. Subjects added or removed later reach the
        /// sets only through the methods of this class.
        /// </summary>
        public SubjectAssignmentViewModel()
        {
            subjectSets = new AssignableCollection<SubjectsSet>();
            // Subjects with IsGrade true go into the grade set unless their title is one of the
            // notAGrade entries.
            var gradeSet = new SubjectsSet("Notenfächer", Subject.Repository.Where(s => s.IsGrade == true && !notAGrade.Contains(s.Title)).Sort());
            // The rating set takes every subject with IsGrade false, including any notAGrade title
            // whose IsGrade is false.
            var ratingSet = new SubjectsSet("Beurteilungsfächer", Subject.Repository.Where(s => s.IsGrade == false).Sort());
            subjectSets.Add(gradeSet);
            subjectSets.Add(ratingSet);
            SubjectsSets = new ReadOnlyCollection<SubjectsSet>(subjectSets);
        }

        /// <summary>
        /// Raised by both class-year setters on every assignment, even when the value does not
        /// change.
        /// </summary>
        public event EventHandler MinMaxClassYearChanged;

        public ReadOnlyCollection<SubjectsSet> SubjectsSets { get; private set; }

        public SubjectsSet CurrentSubjectsSet
        {
            get
            {
                return currentSubjectsSet;
            }

            set
            {
                if (currentSubjectsSet != value)
                {
                    // Saves pending edits to the selected subject before the selection moves to
                    // another set, so those edits are not left unsaved behind the switch.
                    if (currentSubject != null && currentSubject.HasChanged)
                    {
                        currentSubject.Save();
                    }

                    currentSubjectsSet = value;
                    RaisePropertyChanged(nameof(CurrentSubjectsSet));
                }
            }
        }

        public Subject CurrentSubject
        {
            get
            {
                return currentSubject;
            }

            set
            {
                if (currentSubject != value)
                {
                    currentSubject = value;
                    RaisePropertyChanged(nameof(CurrentSubject));
                }
            }
        }

        public int MinClassYear
        {
            get
            {
                // Returns 0 when no value is stored, because the nullable cast falls back to the
                // default.
                return ((int?)Setting.Get("MinClassYear")).GetValueOrDefault();
            }

            set
            {
                // Writes through to Setting immediately, with no equality check, so every
                // assignment persists the value and notifies listeners.
                Setting.Set("MinClassYear", value);
                RaisePropertyChanged(nameof(MinClassYear));
                RaiseMinMaxClassYearChanged();
            }
        }

        public int MaxClassYear
        {
            get
            {
                // Returns 13 when no value is stored.
                return ((int?)Setting.Get("MaxClassYear")).GetValueOrDefault(13);
            }

            set
            {
                Setting.Set("MaxClassYear", value);
                RaisePropertyChanged(nameof(MaxClassYear));
                RaiseMinMaxClassYearChanged();
            }
        }

        public bool UseRepordCardAbbreviations
        {
            get
            {
                return useRepordCardAbbreviations;
            }

            set
            {
                if (useRepordCardAbbreviations != value)
                {
                    useRepordCardAbbreviations = value;
                    RaisePropertyChanged(nameof(UseRepordCardAbbreviations));
                }
            }
        }

        /// <summary>
        /// Always true, so the workspace can close without asking and without calling Save.
        /// </summary>
        public override bool CanClose
        {
            get
            {
                return true;
            }
        }

        public ICommand MoveSubjectUpCommand => moveSubjectUpCommand ?? (moveSubjectUpCommand = new RelayCommand(MoveSubjectUp, CanMoveSubjectUp));

        public ICommand MoveSubjectDownCommand => moveSubjectDownCommand ?? (moveSubjectDownCommand = new RelayCommand(MoveSubjectDown, CanMoveSubjectDown));

        public ICommand AddSubjectCommand => addSubjectCommand ?? (addSubjectCommand = new RelayCommand(AddSubject, CanAddSubject));

        public ICommand RemoveSubjectCommand => removeSubjectCommand ?? (removeSubjectCommand = new RelayCommand(RemoveSubject, CanRemoveSubject));

        /// <summary>
        /// These four actions have no can-execute predicate, so they are always enabled.
        /// </summary>
        public ICommand InitializeRecordReportCommand => CreateOrGetCommand(InitializeRecordReport, null);

        public ICommand InitializeExtendedInclusionCommand => CreateOrGetCommand(InitializeExtendedInclusion, null);

        public ICommand DisableRecordReportCommand => CreateOrGetCommand(DisableRecordReport, null);

        public ICommand DisableExtendedInclusionCommand => CreateOrGetCommand(DisableExtendedInclusion, null);

        public bool Load()
        {
            // An absent setting reads as false.
            UseRepordCardAbbreviations = ((bool?)Setting.Get("UseRepordCardAbbreviations")).GetValueOrDefault();
            return true;
        }

        public bool Save()
        {
            // Counts down from int.MaxValue, so the first notAGrade subject gets int.MaxValue, the
            // next int.MaxValue - 1, and so on. They always sort after the subjects positioned by
            // index.
            int specialPosition = int.MaxValue;
            try
            {
                DataAccessManager.Provider.OpenConnection(true);

                // One connection covers the whole loop, so each subject.Save below reuses it.
                foreach (var subjectSet in SubjectsSets)
                {
                    foreach (var subject in subjectSet.Subjects)
                    {
                        // A subject with one of these titles is hidden in all fourteen class
                        // years, from 0 to 13, whatever set it appears in.
                        if (notAGrade.Contains(subject.Title))
                        {
                            subject.IsVisible0 = false;
                            subject.IsVisible1 = false;
                            subject.IsVisible2 = false;
                            subject.IsVisible3 = false;
                            subject.IsVisible4 = false;
                            subject.IsVisible5 = false;
                            subject.IsVisible6 = false;
                            subject.IsVisible7 = false;
                            subject.IsVisible8 = false;
                            subject.IsVisible9 = false;
                            subject.IsVisible10 = false;
                            subject.IsVisible11 = false;
                            subject.IsVisible12 = false;
                            subject.IsVisible13 = false;
                            subject.Position = specialPosition--;
                        }
                        else
                        {
                            // Position is the subject's index within its own set, so the grade and
                            // rating sets number their subjects independently.
                            int index = subjectSet.GetIndex(subject);
                            subject.Position = index;
                        }

                        // Only subjects with a change are written, including those whose position
                        // or visibility changed just above.
                        if (subject.HasChanged)
                        {
                            subject.Save();
                        }
                    }
                }
            }
            finally
            {
                DataAccessManager.Provider.CloseConnection();
            }

            // Written after the connection closes, through Setting, separately from the subject
            // saves.
            Setting.Set("UseRepordCardAbbreviations", UseRepordCardAbbreviations);
            return true;
        }

        private void MoveSubjectUp(object parameter)
        {
            // The selection is remembered and reassigned after the move, so CurrentSubject points
            // to the moved subject even if the move changes it in between.
            var subject = CurrentSubject;
            CurrentSubjectsSet.MoveSubjectUp(CurrentSubject);
            CurrentSubject = subject;
        }

        private bool CanMoveSubjectUp(object parameter)
        {
            // CanMoveSubjectUp is asked only when both a set and a subject are selected.
            return CurrentSubjectsSet != null && CurrentSubject != null && CurrentSubjectsSet.CanMoveSubjectUp(CurrentSubject);
        }

        private void MoveSubjectDown(object parameter)
        {
            var subject = CurrentSubject;
            CurrentSubjectsSet.MoveSubjectDown(CurrentSubject);
            CurrentSubject = subject;
        }

        private bool CanMoveSubjectDown(object parameter)
        {
            return CurrentSubjectsSet != null && CurrentSubject != null && CurrentSubjectsSet.CanMoveSubjectDown(CurrentSubject);
        }

        /// <summary>
        /// Keeps asking until the user cancels or a new subject is created. An invalid title and a
        /// duplicate title both return to the prompt.
        /// </summary>
        private void AddSubject(object parameter)
        {
            while (true)
            {
                var subjectTitle = string.Empty;
                var dialogResult = Dialog.InputBox("Neues Fach hinzufügen", "Fachbezeichnung", ref subjectTitle);
                if (dialogResult != DialogResult.Positive)
                {
                    break;
                }

                // Trims the title and turns each pair of adjacent spaces into one, so "Sport  BZ"
                // becomes "Sport BZ".
                subjectTitle = subjectTitle.Trim();
                subjectTitle = subjectTitle.Replace("  ", " ");

                // The duplicate check ignores case, so "sport" counts as the same title as
                // "Sport".
                var subject = Subject.Repository.FirstOrDefault(s => string.Compare(s.Title, subjectTitle, true) == 0);
                if (subject == null)
                {
                    // ValidateSubjectTitle runs only for titles not already in use.
                    if (!ValidateSubjectTitle(subjectTitle))
                    {
                        Dialog.ShowInfo("Die Bezeichnung ist unzulässig", "Die Fachbezeichnung darf, abgesehen von Schräg- und Bindestrich, keine Sonderzeichen enthalten.");
                        continue;
                    }

                    using (var dlg = new WaitDialog("Das neue Fach wird angelegt...", false))
                    {
                        // One step for saving the subject plus one per student rating, which
                        // matches the increments in AddNewSubject. With 30 students the bar runs
                        // to 31.
                        dlg.MaxValue = Student.Repository.Count + 1;
                        // A subject is a grade subject exactly when the selected set's title
                        // starts with "Note", which is true for "Notenfächer". This line reads
                        // CurrentSubjectsSet.Title, so a set must be selected.
                        subject = AddNewSubject(subjectTitle, CurrentSubjectsSet.Title.StartsWith("Note"), true, dlg);
                        CurrentSubjectsSet.Add(subject);
                    }

                    break;
                }

                Dialog.ShowInfo("Das Fach konnte nicht angelegt werden", "Ein Fach mit dieser Bezeichnung existiert bereits. Bitte wählen Sie eine andere Fachbezeichnung aus.");
            }
        }

        /// <summary>
        /// Creates and saves the subject, then creates, saves and attaches one rating per student
        /// in Student.Repository. Everything runs on a single connection. Both the dialog and
        /// ratingAction may be null.
        /// </summary>
        public static Subject AddNewSubject(string subjectTitle, bool isGrade, bool isEditable, WaitDialog dialog, Action<Student, Rating> ratingAction = null)
        {
            Subject newSubject;

            try
            {
                DataAccessManager.Provider.OpenConnection(true);

                // Create new subject and save it to database
                newSubject = Subject.CreateNew(true);
                newSubject.Title = subjectTitle;
                newSubject.IsGrade = isGrade;
                newSubject.IsEditable = isEditable;
                newSubject.Save();
                // The dialog is optional, so callers without a progress display can pass null.
                if (dialog != null)
                {
                    dialog.Value++;
                }

                // Create new rating for each student for new subject
                foreach (var student in Student.Repository)
                {
                    // Add rating for new subject for student and save rating to database
                    var rating = Rating.CreateNew(student, newSubject, true);
                    // Lets a caller fill in each new rating before it is saved.
                    ratingAction?.Invoke(student, rating);
                    rating.Save();
                    // Adds the rating to the student's in-memory list only after it has been
                    // saved.
                    student.Ratings.Add(rating);
                    if (dialog != null)
                    {
                        dialog.Value++;
                    }
                }
            }
            finally
            {
                DataAccessManager.Provider.CloseConnection();
            }

            return newSubject;
        }

        /// <summary>
        /// Always enabled. AddSubject itself relies on a set being selected.
        /// </summary>
        private bool CanAddSubject(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Asks for confirmation, deletes the selected subject from the database, then removes its
        /// ratings from every student in memory and finally removes it from the selected set.
        /// </summary>
        private void RemoveSubject(object parameter)
        {
            var result = Dialog.ShowProtection("Markiertes Fach entfernen", "Das markierte Fach inklusive der zugehörigen Bewertungen jedes Schülers in diesem Fach werden entfernt.", "Entfernen", "Nicht entfernen");
            if (result == DialogResult.Positive)
            {
                using (new WaitDialog("Das markierte Fach wird entfernt...", null, true))
                {
                    // Remove subject from database
                    try
                    {
                        // The delete has its own connection, which is closed before the in-memory
                        // cleanup starts.
                        DataAccessManager.Provider.OpenConnection(true);
                        CurrentSubject.Delete();
                    }
                    finally
                    {
                        DataAccessManager.Provider.CloseConnection();
                    }

                    // Remove ratings for subject from each student
                    foreach (var student in Student.Repository)
                    {
                        // Ratings are matched by reference to the subject object, and only the
                        // first match per student is removed. The subject leaves the set last,
                        // because this loop still reads CurrentSubject.
                        var rating = student.Ratings.FirstOrDefault(r => r.Subject == CurrentSubject);
                        if (rating != null)
                        {
                            student.Ratings.Remove(rating);
                        }
                    }

                    // Remove subject from subject list
                    CurrentSubjectsSet.Remove(CurrentSubject);
                }
            }
        }

        private bool CanRemoveSubject(object parameter)
        {
            // Requires both a set and a subject to be selected, and the same two checks guard the
            // move commands.
            return CurrentSubjectsSet != null && CurrentSubject != null;
        }

        private void RaiseMinMaxClassYearChanged()
        {
            MinMaxClassYearChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// After confirmation, copies two report templates if missing, clears the RecordReport tag
        /// from every subject, then tags the 28 required titles. Any title that is missing is
        /// created as an editable rating subject with a rating for every student.
        /// </summary>
        private void InitializeRecordReport(object parameter)
        {
            var result = Dialog.ShowProtection("Berichtszeugnis einrichten",
                "Alle benötigten Fächer werden automatisch angelegt und mit \"BZ\" markiert.\n\n" +
                "Die zugrundeliegende Vorlage haben Sie bereits mit dem letzten Update erhalten.\n\n" +
                "Wichtig:\nDie Gesamtkonferenz muss zuvor den Beschluss gefasst haben, das Berichtszeugnis zu verwenden.",
                "Einrichten", "Nicht einrichten");
            if (result != DialogResult.Positive)
            {
                return;
            }

            // Switches to the rating set, which also saves pending edits to the current subject,
            // because any newly created subjects are added to the selected set.
            CurrentSubjectsSet = SubjectsSets.First(s => s.Title == "Beurteilungsfächer");

            var requiredSubjectNames = new[]
            {
                "Sprechen und Zuhören",
                "Schreiben",
                "Lesen",
                "Zahl und Operation",
                "Raum und Form",
                "Größen und Messen",
                "Daten und Zufall",
                "Technik BZ",
                "Natur BZ",
                "Raum BZ",
                "Gesellschaft, Politik und Wirtschaft BZ",
                "Zeit und Wandel BZ",
                "Hör und Hör-/Sehverstehen BZ",
                "Sprechen BZ",
                "Leseverstehen BZ",
                "Religion BZ",
                "Musik BZ",
                "Kunst BZ",
                "Gestaltendes Werken BZ",
                "Textiles Gestalten BZ",
                "Sport BZ",
                "Erstsprache Titel BZ",
                "Erstsprache Inhalt BZ",
                "Teilnahme an folgenden Arbeitsgemeinschaften/Fördermaßnahmen",
                "Besondere Interessen und Fähigkeiten",
                "Arbeitsverhalten",
                "Sozialverhalten",
                "Bemerkungen"
            };

            // The backup is taken before any template copy or subject write.
            if (!isBackupCreated)
            {
                Backup.CreateEmergencyBackup(true);
                isBackupCreated = true;
            }

            using (var dlg = new WaitDialog("Berichtszeugnis wird eingerichtet...", false))
            {
                dlg.Value = 0;
                // Counts the clear loop, one rating per student for each required title, one save
                // per title and the two template copies. With 40 subjects, 25 students and 28
                // titles that gives 40 + 700 + 28 + 2 = 770, a total reached only when every title
                // is new. The subject count is read before any subject is created.
                dlg.MaxValue = Subject.Repository.Count + Student.Repository.Count * requiredSubjectNames.Length + requiredSubjectNames.Length + 2;

                try
                {
                    // Files already present at the destination are left as they are, so running
                    // the setup again does not replace them.
                    CopyTemplateIfNotExists("Berichtszeugnis und Lernen 3+4 (ESU entwertet).repx");
                    dlg.Value++;
                    CopyTemplateIfNotExists("Berichtszeugnis und Lernen 3+4.repx");
                    dlg.Value++;

                    DataAccessManager.Provider.OpenConnection(true);

                    // Disable tag for all subjects
                    foreach (var subject in Subject.Repository)
                    {
                        // Clears the tag from every subject first, so after the loop below only
                        // the required titles carry it.
                        subject.ClearTag(Tag.RecordReport);
                        subject.Save();
                        dlg.Value++;
                    }

                    // Enable tag for required subjects
                    foreach (var subjectTitle in requiredSubjectNames)
                    {
                        // The title match is exact and case-sensitive, unlike the duplicate check
                        // in AddSubject.
                        var subject = Subject.Repository.FirstOrDefault(s => s.Title == subjectTitle);
                        if (subject == null)
                        {
                            // Create subject
                            subject = Subject.CreateNew(true);
                            // The Id comes from GetMd5Guid applied to the "Berichtszeugnis "
                            // prefix and the title, replacing the Id assigned by CreateNew.
                            subject.Id = Subject.GetMd5Guid("Berichtszeugnis " + subjectTitle);
                            subject.Title = subjectTitle;
                            subject.IsGrade = false;
                            subject.IsEditable = true;
                            subject.SetTag(Tag.RecordReport);
                            subject.Save();
                            dlg.Value++;
                            // Added to the rating set that was selected above.
                            CurrentSubjectsSet.Add(subject);

                            // Create rating for all students
                            foreach (var student in Student.Repository)
                            {
                                // Each rating is saved before it joins the student's list, as in
                                // AddNewSubject.
                                var rating = Rating.CreateNew(student, subject, true);
                                rating.Save();
                                dlg.Value++;
                                student.Ratings.Add(rating);
                            }
                        }
                        else
                        {
                            // An existing subject of the same title is tagged and saved, but gets
                            // no new ratings.
                            subject.SetTag(Tag.RecordReport);
                            subject.Save();
                            dlg.Value++;
                        }
                    }
                }
                finally
                {
                    DataAccessManager.Provider.CloseConnection();
                }
            }

            Dialog.ShowInfo("Die Einrichtung ist abgeschlossen.");
        }

        /// <summary>
        /// After confirmation, removes only the RecordReport tag from every subject. Templates,
        /// subjects and ratings stay in place, and no progress dialog is shown.
        /// </summary>
        private void DisableRecordReport(object parameter)
        {
            if (!Dialog.ShowQuestion("Berichtszeugnis ausschalten",
                "Die \"BZ\"-Markierung wird für alle Fächer entfernt. Die zugehörigen Vorlagen und Fächer bleiben erhalten.",
                "Ausschalten", "Nicht ausschalten", false))
            {
                return;
            }

            // Selecting the rating set saves any pending edit to the current subject, as in the
            // setup actions.
            CurrentSubjectsSet = SubjectsSets.First(s => s.Title == "Beurteilungsfächer");

            if (!isBackupCreated)
            {
                Backup.CreateEmergencyBackup(true);
                isBackupCreated = true;
            }

            try
            {
                DataAccessManager.Provider.OpenConnection(true);
                // Disable tag for all subjects
                foreach (var subject in Subject.Repository)
                {
                    // Every subject is saved, whether or not it carried the tag.
                    subject.ClearTag(Tag.RecordReport);
                    subject.Save();
                }
            }
            finally
            {
                DataAccessManager.Provider.CloseConnection();
            }
        }

        /// <summary>
        /// Mirrors InitializeRecordReport for the MentalProcess tag, with one template and the 14
        /// titles below.
        /// </summary>
        private void InitializeExtendedInclusion(object parameter)
        {
            if (!Dialog.ShowQuestion("Förderschwerpunkt \"Geistige Entwicklung\" einrichten",
                "Alle benötigten Fächer werden automatisch angelegt und mit \"GE\" markiert.\n\n" +
                "Die zugrundeliegende Vorlage haben Sie bereits mit dem letzten Update erhalten.",
                "Einrichten", "Nicht einrichten", false))
            {
                return;
            }

            CurrentSubjectsSet = SubjectsSets.First(s => s.Title == "Beurteilungsfächer");

            var requiredSubjectNames = new[]
            {
                "Personale Bildung GE",
                "Deutsch GE",
                "Mathematik GE",
                "Sachunterricht GE",
                "Gestalten GE",
                "Musik GE",
                "Sport GE",
                "Englisch GE",
                "Religion GE",
                "Teilnahme an folgenden Arbeitsgemeinschaften/Fördermaßnahmen",
                "Besondere Interessen und Fähigkeiten",
                "Arbeitsverhalten",
                "Sozialverhalten",
                "Bemerkungen"
            };

            if (!isBackupCreated)
            {
                Backup.CreateEmergencyBackup(true);
                isBackupCreated = true;
            }

            using (var dlg = new WaitDialog("Förderschwerpunkt \"Geistige Entwicklung\" wird eingerichtet...", false))
            {
                dlg.Value = 0;
                // With 40 subjects and 25 students this gives 40 + 25 × 14 + 14 + 1 = 405. The
                // final 1 counts the single template copy.
                dlg.MaxValue = Subject.Repository.Count + Student.Repository.Count * requiredSubjectNames.Length + requiredSubjectNames.Length + 1;

                try
                {
                    CopyTemplateIfNotExists("Zeugnis Geistige Entwicklung.repx");
                    dlg.Value++;

                    DataAccessManager.Provider.OpenConnection(true);

                    // Disable tag for all subjects
                    foreach (var subject in Subject.Repository)
                    {
                        // Clears only the MentalProcess tag, so a shared title such as
                        // "Arbeitsverhalten" can keep a RecordReport tag set earlier.
                        subject.ClearTag(Tag.MentalProcess);
                        subject.Save();
                        dlg.Value++;
                    }

                    // Enable tag for required subjects
                    foreach (var subjectTitle in requiredSubjectNames)
                    {
                        var subject = Subject.Repository.FirstOrDefault(s => s.Title == subjectTitle);
                        if (subject == null)
                        {
                            // Create subject
                            subject = Subject.CreateNew(true);
                            // Uses the "Geistige Entwicklung " prefix, so the same title gets a
                            // different Id from the one built in InitializeRecordReport.
                            subject.Id = Subject.GetMd5Guid("Geistige Entwicklung " + subjectTitle);
                            subject.Title = subjectTitle;
                            subject.IsGrade = false;
                            subject.IsEditable = true;
                            subject.SetTag(Tag.MentalProcess);
                            subject.Save();
                            dlg.Value++;
                            CurrentSubjectsSet.Add(subject);

                            // Create rating for all students
                            foreach (var student in Student.Repository)
                            {
                                var rating = Rating.CreateNew(student, subject, true);
                                rating.Save();
                                dlg.Value++;
                                student.Ratings.Add(rating);
                            }
                        }
                        else
                        {
                            // An existing subject only gets the tag, with no new ratings.
                            subject.SetTag(Tag.MentalProcess);
                            subject.Save();
                            dlg.Value++;
                        }
                    }
                }
                finally
                {
                    DataAccessManager.Provider.CloseConnection();
                }
            }

            Dialog.ShowInfo("Die Einrichtung ist abgeschlossen.");
        }

        /// <summary>
        /// Mirrors DisableRecordReport for the MentalProcess tag, clearing it on every subject
        /// without touching templates, subjects or ratings.
        /// </summary>
        private void DisableExtendedInclusion(object parameter)
        {
            if (!Dialog.ShowQuestion("Förderschwerpunkt \"Geistige Entwicklung\" ausschalten",
                "Die \"GE\"-Markierung wird für alle Fächer entfernt. Die zugehörigen Vorlagen und Fächer bleiben erhalten.",
                "Ausschalten", "Nicht ausschalten", false))
            {
                return;
            }

            CurrentSubjectsSet = SubjectsSets.First(s => s.Title == "Beurteilungsfächer");

            if (!isBackupCreated)
            {
                Backup.CreateEmergencyBackup(true);
                isBackupCreated = true;
            }

            try
            {
                DataAccessManager.Provider.OpenConnection(true);

                // Disable tag for all subjects
                foreach (var subject in Subject.Repository)
                {
                    // Each subject is saved regardless of whether it had the tag.
                    subject.ClearTag(Tag.MentalProcess);
                    subject.Save();
                }
            }
            finally
            {
                DataAccessManager.Provider.CloseConnection();
            }
        }

        /// <summary>
        /// Copies a template from the static folder to the dynamic folder of the same name, unless
        /// a file already exists at the destination.
        /// </summary>
        private static void CopyTemplateIfNotExists(string fileName)
        {
            var sourcePath = Path.Combine(RelativeFolder.StaticReportTemplates, fileName);
            var destinationPath = Path.Combine(Folder.DynamicReportTemplates, fileName);
            // An existing destination file is never overwritten, so setup can be repeated without
            // replacing templates already in place.
            if (!File.Exists(destinationPath))
            {
                MainData.CopyFile(sourcePath, destinationPath, true);
            }
        }
    }
}
