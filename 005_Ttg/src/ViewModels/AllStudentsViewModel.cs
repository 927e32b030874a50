/*
 * Shows the students of one chosen school class, or of all classes through the
 * Wildcard.AllSchoolClasses entry, and offers commands to create, edit, delete and move students
 * and to step between classes. Load calls LoadSchoolClasses, which fills SchoolClasses and sets
 * CurrentSchoolClass. That setter refills Students, picks CurrentStudent and sets Title. The
 * choice of class and student is also written to Active, and LoadSchoolClasses reads it back on
 * the next load. Dialogs that can change data call LoadSchoolClasses again when they close, which
 * rebuilds the class list and the student list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.DataAccessLayer;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.Extensions;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Extensions;
using Jalbebex.Ttg.Text.Resources;
using Jalbebex.Ttg.Views;
using DevExpress.Xpf.Grid;
using Jalbebex.Ttg.Framework;

namespace Jalbebex.Ttg.ViewModels
{
    public sealed class AllStudentsViewModel : TableWorkspaceViewModel
    {
        /// <summary>
        /// Backing field of Students; after construction it is refilled in place by the
        /// CurrentSchoolClass setter and not replaced.
        /// </summary>
        private ObservableCollection<Student> students;
        /// <summary>
        /// Backing field of SelectedStudents; the delete and move commands work on a copy of it.
        /// </summary>
        private ObservableCollection<Student> selectedStudents;
        private SchoolClass currentSchoolClass;
        private Student currentStudent;
        /// <summary>
        /// Each command field stays null until its property is first read, and the created command
        /// is then reused.
        /// </summary>
        private ICommand createNewSchoolClassCommand;
        private ICommand createNewStudentCommand;
        private ICommand editCurrentStudentCommand;
        private ICommand deleteSelectedStudentsCommand;
        private ICommand gotoPreviousCommand;
        private ICommand gotoNextCommand;
        private ICommand showGoogleMapsCommand;
        private ICommand showPromotionCommand;
        private ICommand fillIntroductionYearCommand;
        private ICommand moveCommand;
        private ObservableCollection<SchoolClass> schoolClasses;

        /// <summary>
        /// Going through the SchoolClasses setter puts the wildcard entry at index 0 even before
        /// any data is loaded; Title is overwritten as soon as a class is chosen.
        /// </summary>
        public AllStudentsViewModel()
        {
            SchoolClasses = new ObservableCollection<SchoolClass>();
            Students = new ObservableCollection<Student>();
            SelectedStudents = new ObservableCollection<Student>();

            Title = "Schüler";
            HelpId = "003";
        }

        public SchoolClass CurrentSchoolClass
        {
            get { return currentSchoolClass; }

            [NotNull]
            set
            {
                // Nothing happens for the same reference, which is why LoadSchoolClasses sets null
                // first to force a refill.
                if (currentSchoolClass != value)
                {
                    currentSchoolClass = value;

                    RaisePropertyChanged("CurrentSchoolClass");

                    // Recording the class in Active lets LoadSchoolClasses restore it later.
                    Active.SetSchoolClass(currentSchoolClass);

                    // Example: with 30 students in the repository, the wildcard lists all 30,
                    // while a class holding 5 of them lists only those 5, matched by the student's
                    // SchoolClass.
                    if (currentSchoolClass == Wildcard.AllSchoolClasses)
                        Students.Fill(Student.Repository.Select(s => s));
                    else
                        Students.Fill(Student.Repository.Where(s => s.SchoolClass == CurrentSchoolClass));

                    // Keeps the shared student if he belongs to the new class, otherwise takes the
                    // first listed student, or null for an empty class; the CurrentStudent setter
                    // then saves the outgoing student if he was changed.
                    if (Active.Student != null && Active.Student.SchoolClass == currentSchoolClass)
                        CurrentStudent = Active.Student;
                    else
                        CurrentStudent = Students.FirstOrDefault();

                    // Wenn eine Klasse ausgewählt ist, setze den Titel auf "Schülerübersicht der Klasse"
                    // andernfalls auf "Schülerübersicht"
                    if (CurrentSchoolClass == Wildcard.AllSchoolClasses)
                        Title = "Schülerübersicht aller Klassen";
                    else
                        Title = (CurrentSchoolClass != null && CurrentSchoolClass.ClassName != null) ? "Schülerübersicht der Klasse " + CurrentSchoolClass.ClassName : "Schülerübersicht";
                }
            }
        }

        /// <summary>
        /// The setter has no equality check, so assigning the same student again still saves
        /// pending changes and raises the change notification.
        /// </summary>
        public Student CurrentStudent
        {
            get
            {
                return currentStudent;
            }
            set
            {
                // Sobald der ausgewählte Schüler wechselt, wird der alte Schüler gespeichert sofern er geändert wurde
                if (currentStudent != null && currentStudent.HasChanged)
                    currentStudent.Save();

                // The reference is replaced only after the save, so it is always the outgoing
                // student that gets persisted.
                currentStudent = value;

                RaisePropertyChanged("CurrentStudent");

                // Passes the new student to Active, where the CurrentSchoolClass setter looks for
                // it again after a reload.
                Active.SetStudent(currentStudent);
            }
        }

        public ObservableCollection<Student> Students
        {
            get
            {
                return students;
            }
            private set
            {
                if (students != value)
                {
                    students = value;

                    RaisePropertyChanged("Students");
                }
            }
        }

        /// <summary>
        /// Only set from the constructor; the setter makes sure the wildcard is at index 0 of
        /// whichever collection is assigned.
        /// </summary>
        public ObservableCollection<SchoolClass> SchoolClasses
        {
            get
            {
                return schoolClasses;
            }
            private set
            {
                if (schoolClasses != value)
                {
                    schoolClasses = value;

                    // The check is by reference, so the wildcard is inserted once even if another
                    // entry compares equal.
                    if (!schoolClasses.ContainsReference(Wildcard.AllSchoolClasses))
                    {
                        schoolClasses.Insert(0, Wildcard.AllSchoolClasses);
                    }
                    RaisePropertyChanged("SchoolClasses");
                }
            }
        }

        public ObservableCollection<Student> SelectedStudents
        {
            get
            {
                return selectedStudents;
            }
            set
            {
                if (selectedStudents != value)
                {
                    selectedStudents = value;

                    RaisePropertyChanged("SelectedStudents");
                }
            }
        }

        /// <summary>
        /// Each distinct Place of the listed students appears once, sorted, without the empty
        /// string. Example: places "B", "A", "B", "" yield "A", "B". The query runs again on every
        /// enumeration, so it reflects the current Students.
        /// </summary>
        public IEnumerable<string> ExistingPlaces
        {
            get
            {                   
                return Students.GroupBy(s => s.Place).OrderBy(d => d.Key).Where(d => !(d.Key == string.Empty)).Select(d => d.Key);
            }
        }

        /// <summary>
        /// Same pattern as ExistingPlaces, applied to ZipCode.
        /// </summary>
        public IEnumerable<string> ExistingZipCodes
        {
            get
            {
                return Students.GroupBy(s => s.ZipCode).OrderBy(d => d.Key).Where(d => d.Key != string.Empty).Select(d => d.Key);
            }
        }

        /// <summary>
        /// Same pattern as ExistingPlaces, applied to Birthplace.
        /// </summary>
        public IEnumerable<string> ExistingBirthplaces
        {
            get
            {
                return Students.GroupBy(s => s.Birthplace).OrderBy(d => d.Key).Where(d => d.Key != string.Empty).Select(d => d.Key);
            }
        }

        /// <summary>
        /// Same pattern as ExistingPlaces, applied to Nationality.
        /// </summary>
        public IEnumerable<string> ExistingNationalities
        {
            get
            {
                return Students.GroupBy(s => s.Nationality).OrderBy(d => d.Key).Where(d => d.Key != string.Empty).Select(d => d.Key);
            }
        }

        /// <summary>
        /// Same pattern as ExistingPlaces, applied to Denomination.
        /// </summary>
        public IEnumerable<string> ExistingDeniminations
        {
            get
            {
                return Students.GroupBy(s => s.Denomination).OrderBy(d => d.Key).Where(d => d.Key != string.Empty).Select(d => d.Key);
            }
        }

        #region Commands

        public ICommand CreateNewSchoolClassCommand
        {
            get
            {
                if (createNewSchoolClassCommand == null)
                    createNewSchoolClassCommand = new RelayCommand(CreateNewSchoolClass, null, "Neue Klasse");

                return createNewSchoolClassCommand;
            }
        }

        public ICommand CreateNewStudentCommand
        {
            get
            {
                if (createNewStudentCommand == null)
                    createNewStudentCommand = new RelayCommand(CreateNewStudent, CanCreateNewStudent, "Neuer Schüler");

                return createNewStudentCommand;
            }
        }

        public ICommand EditCurrentStudentCommand
        {
            get
            {
                if (editCurrentStudentCommand == null)
                    editCurrentStudentCommand = new RelayCommand(EditCurrentStudent, CanEditCurrentStudent, "Schüler bearbeiten");

                return editCurrentStudentCommand;
            }
        }

        public ICommand DeleteSelectedStudentsCommand
        {
            get
            {
                if (deleteSelectedStudentsCommand == null)
                    deleteSelectedStudentsCommand = new RelayCommand(DeleteSelectedStudents, CanDeleteSelectedStudents, "Schüler löschen");

                return deleteSelectedStudentsCommand;
            }
        }

        public ICommand GotoPreviousCommand
        {
            get
            {
                if (gotoPreviousCommand == null)
                    gotoPreviousCommand = new RelayCommand(p => GotoPrevious(), p => CanGotoPrevious(), "Vorige Klasse");

                return gotoPreviousCommand;
            }
        }

        public ICommand GotoNextCommand
        {
            get
            {
                if (gotoNextCommand == null)
                    gotoNextCommand = new RelayCommand(p => GotoNext(), p => CanGotoNext(), "Nächste Klasse");

                return gotoNextCommand;
            }
        }

        public ICommand ShowGoogleMapsCommand
        {
            get
            {
                if (showGoogleMapsCommand == null)
                    showGoogleMapsCommand = new RelayCommand(p => ShowGoogleMaps(), p => CanShowGoogleMaps(), "Google Maps");

                return showGoogleMapsCommand;
            }
        }

        public ICommand ShowPromotionCommand
        {
            get
            {
                if (showPromotionCommand == null)
                    showPromotionCommand = new RelayCommand(p => ShowPromotion(), p => CanShowPromotion(), "Versetzung");

                return showPromotionCommand;
            }
        }

        public ICommand FillIntroductionYearCommand
        {
            get
            {
                if (fillIntroductionYearCommand == null)
                    fillIntroductionYearCommand = new RelayCommand(p => FillIntroductionYear(), p => CanFillIntroductionYear(), null);

                return fillIntroductionYearCommand;
            }
        }

        public ICommand MoveCommand
        {
            get
            {
                if (moveCommand == null)
                    moveCommand = new RelayCommand(Move, CanMove, "Klassenwechsel");

                return moveCommand;
            }
        }

        #endregion

        /// <summary>
        /// Only students with a null, empty or whitespace year receive the SchoolYear setting, cast
        /// to string; existing years are left alone. Example: with three listed students and one
        /// blank year, only that one changes. The method itself calls no Save.
        /// </summary>
        private void FillIntroductionYear()
        {
            foreach (Student s in Students)
            {
                if (string.IsNullOrWhiteSpace(s.IntroductionYear))
                {
                    var s1 = Setting.Get("SchoolYear");

                    string l = (string)s1;

                    s.IntroductionYear = l;
                }
            }
        }

        private bool CanFillIntroductionYear()
        {
            // Stays enabled while at least one listed student has a blank year, and turns off once
            // FillIntroductionYear has filled them all.
            return Students.Any(s => string.IsNullOrWhiteSpace(s.IntroductionYear));
        }

        protected override void Load()
        {
            // Students need no separate loading, because they follow from the class that
            // LoadSchoolClasses selects.
            LoadSchoolClasses();
        }

        protected override void Save()
        {
            // Den aktuellen Schüler speichern sofern er geändert wurde.
            // Eine anschließende Aktualisierung der Workspaces wird nicht automatisch vorgenommen,
            // d.h. es findet auch kein Reload statt
            if (CurrentStudent != null && CurrentStudent.HasChanged)
                CurrentStudent.Save();
        }

        private void LoadSchoolClasses()
        {
            // The sorted classes come first, and the wildcard is then inserted before them at
            // index 0.
            SchoolClasses.Fill(SchoolClass.Repository.Sort());
            SchoolClasses.Insert(0, Wildcard.AllSchoolClasses);

            // Wiederherstellen des Status der letzten Sitzung
            CurrentSchoolClass = null;

            // Uses the class remembered in Active if there is one, otherwise the result of
            // SecondOrFirstOrDefault on this list, whose index 0 is the wildcard.
            CurrentSchoolClass = Active.SchoolClass ?? SchoolClasses.SecondOrFirstOrDefault();

            // Resets the selection to just the current student, so the selection and
            // CurrentStudent match after every reload.
            if (CurrentStudent != null)
            {
                SelectedStudents.Clear();
                SelectedStudents.Add(CurrentStudent);
            }
        }

        private void CreateNewSchoolClass(object parameter)
        {
            SchoolClassViewModel viewModel = new SchoolClassViewModel(null);
            var view = new SchoolClassView();

            // The reload runs whatever the dialog result is, so any class created in the dialog
            // appears in the list.
            Action<bool?> action = (result) =>
            {
                LoadSchoolClasses();
            };

            ChildWindow childWindow = new ChildWindow(viewModel, view, Strings.Close, null, action);
            childWindow.ShowModal();
        }

        private void CreateNewStudent(object parameter)
        {
            // Neuen Schüler anlegen
            StudentViewModel viewModel = new StudentViewModel(CurrentSchoolClass, null);
            // The null student argument, in contrast to EditCurrentStudent, opens the dialog for a
            // new student in the current class.
            var view = new StudentView();

            Action<bool?> action = (result) =>
            {
                LoadSchoolClasses();
            };

            ChildWindow childWindow = new ChildWindow(viewModel, view, Strings.Close, null, action);
            childWindow.ShowModal();
        }

        private bool CanCreateNewStudent(object parameter)
        {
            // Disabled for the wildcard and when no class is set, so the dialog always receives a
            // class from the list.
            return CurrentSchoolClass != null && CurrentSchoolClass != Wildcard.AllSchoolClasses;
        }

        private void EditCurrentStudent(object parameter)
        {
            // Aktuellen Schüler bearbeiten
            StudentViewModel viewModel = new StudentViewModel(CurrentSchoolClass, CurrentStudent);
            var view = new StudentView();

            // No close action is passed, so unlike creation the lists are not reloaded after
            // editing.
            ChildWindow childWindow = new ChildWindow(viewModel, view, Strings.Close, null, null);
            childWindow.ShowModal();
        }

        private bool CanEditCurrentStudent(object parameter)
        {
            return CurrentSchoolClass != null && CurrentStudent != null;
        }

        private void DeleteSelectedStudents(object parameter)
        {
            // Keine GridControl-Referenz übergeben?
            if (parameter == null)
                return;

            // Den Benutzer nochmals nach einer Bestätigung fragen
            if (!Dialog.ShowQuestion(string.Format("Möchten Sie die markierten Schüler ({0}) und deren Noten sowie Beurteilungen wirklich löschen?", SelectedStudents.Count), null, "Löschen", "Nicht löschen", false))
                return;

            // The parameter must be the grid control; any other non-null type makes this cast
            // throw.
            GridControl control = (GridControl)parameter;

            // More than one selected student gets a progress dialog, a single one only a wait
            // cursor; dynamic lets one using block dispose either. Example: 3 selected students
            // set MaxValue to 3 and Value counts up to 3.
            dynamic waitCursor = SelectedStudents.Count > 1 ? (dynamic)new WaitDialog("Schüler löschen", "Die markierten Schüler werden gelöscht...", false) : new WaitCursor();
            using (waitCursor)
            {
                if (waitCursor is WaitDialog)
                    waitCursor.MaxValue = SelectedStudents.Count;

                // Grid updates stay suspended while rows are removed, and EndDataUpdate in the
                // finally block resumes them even if a delete throws.
                control.BeginDataUpdate();

                // Iterating a copy keeps the loop independent of any changes to SelectedStudents
                // while rows are removed.
                List<Student> selectedStudents = SelectedStudents.ToList();

                try
                {
                    // One connection is opened for all deletes and closed in the finally block,
                    // whether or not a delete fails.
                    DataAccessManager.Provider.OpenConnection(true);

                    foreach (Student student in selectedStudents)
                    {
                        // Zunächst den Schüler aus der Liste entfernen
                        Students.RemoveReference(student);

                        // Anschließend den Schüler aus der Datenbank löschen
                        student.Delete();

                        // Bei Anzeige eines WaitDialogs den Fortschritt erhöhen
                        if (waitCursor is WaitDialog)
                            waitCursor.Value++;
                    }
                }
                finally
                {
                    DataAccessManager.Provider.CloseConnection();
                    control.EndDataUpdate();
                }
            }

            // Wenn in der aktuellen Klasse keine Schüler mehr sind, kann (sollte) sie gelöscht werden
            if (CurrentSchoolClass.StudentCount == 0)
            {
                // Bei Bestätigung wird die Klasse gelöscht
                if (Dialog.ShowQuestion(string.Format("In der Klasse \"{0}\" befinden sich keine Schüler mehr. Soll die Klasse nun gelöscht werden?", CurrentSchoolClass), null, "Löschen", "Nicht löschen", false))
                {
                    using (new WaitCursor())
                    {
                        CurrentSchoolClass.Delete();
                    }

                    // The class leaves the list only after its database delete; choosing another
                    // class then refills Students through the setter.
                    SchoolClasses.Remove(CurrentSchoolClass);

                    CurrentSchoolClass = SchoolClasses.SecondOrFirstOrDefault();
                }
            }
        }

        private bool CanDeleteSelectedStudents(object parameter)
        {
            // At least one selected row is required; the grid parameter is not checked here.
            return SelectedStudents.Count > 0;
        }

        private void GotoPrevious()
        {
            // Reached only when CanGotoPrevious holds, so the index is at least 1 and the wildcard
            // at 0 is the lowest class it can reach. Example: from index 2 it moves to index 1.
            int index = SchoolClasses.IndexOfReference(CurrentSchoolClass);
            index--;

            CurrentSchoolClass = SchoolClasses[index];
        }

        private bool CanGotoPrevious()
        {
            return SchoolClasses.IndexOfReference(CurrentSchoolClass) > 0;
        }

        private void GotoNext()
        {
            int index = SchoolClasses.IndexOfReference(CurrentSchoolClass);
            index++;

            CurrentSchoolClass = SchoolClasses[index];
        }

        private bool CanGotoNext()
        {
            // Example: with four entries, index 3 is the last, 3 < 3 is false, and the command is
            // disabled.
            return SchoolClasses.IndexOfReference(CurrentSchoolClass) < SchoolClasses.Count - 1;
        }

        private void ShowGoogleMaps()
        {
            // Receives the current student, which CanShowGoogleMaps guarantees is not null.
            GoogleMaps.Show(CurrentStudent);
        }

        private bool CanShowGoogleMaps()
        {
            return CurrentStudent != null;
        }

        private void ShowPromotion()
        {
            // The callback reloads the classes once the promotion dialog finishes, since a
            // promotion can change classes and students.
            Action<bool?> action = delegate (bool? p)
            {
                LoadSchoolClasses();
            };

            Promotion.ShowDialogAsync(true, action);
        }

        private bool CanShowPromotion()
        {
            // No condition applies; the command is always enabled.
            return true;
        }

        private void Move(object parameter)
        {
            // Eine Klasse auswählen, um die Schüler zu verschieben
            var schoolClasses = SchoolClass.Repository.Where(c => c != CurrentSchoolClass).Sort().ToArray();

            if (Dialog.ListBox("Wechsel in andere Klasse (keine Versetzung)", "Zielklasse", schoolClasses, out SchoolClass targetSchoolClass, "Wechseln", "Nicht wechseln", null) != DialogResult.Positive)
                return;

            // Data-update notifications bracket the whole move, so any listeners see a single
            // update rather than one per student.
            RaiseDataUpdateStarted();

            var arraySelectedStudents = SelectedStudents.ToArray();

            // Example: moving 2 students sets MaxValue to 2 and Value counts up to 2.
            using (WaitDialog w = new WaitDialog("Die markierten Schüler werden verschoben...", false))
            {
                w.MaxValue = arraySelectedStudents.Length;

                foreach (Student s in arraySelectedStudents)
                {
                    // Each student is saved separately with the new class and then taken out of
                    // the current list, since he no longer belongs to it.
                    s.SchoolClass = targetSchoolClass;
                    s.Save();

                    Students.Remove(s);

                    w.Value++;
                }
            }

            RaiseDataUpdateCompleted();
        }

        private bool CanMove(object parameter)
        {
            // Requires a current class and at least one other class in the repository to move to.
            return CurrentSchoolClass != null && SchoolClass.Repository.Any(c => c != CurrentSchoolClass);
        }
    }
}
