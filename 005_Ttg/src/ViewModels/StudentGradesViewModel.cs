/*
 * Drives a grid of per-student grades or absences for one school class or for all classes at once,
 * with optional history rows from earlier years and half-years. Choosing a class rebuilds the row
 * collection from the student repository, picks a current row and updates the window title, while
 * the events around the rebuild let the view suspend and resume the grid. The selected class and
 * student are mirrored into the shared Active state, and the previously current row is saved
 * before another becomes current. The row collection describes its own columns: fixed properties
 * plus one column per grade subject.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Input;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.BusinessLogicLayer.VirtualModels;
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.Dialogs.Views;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.Extensions;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Engine.Xml;
using Jalbebex.Ttg.Extensions;
using Jalbebex.Ttg.Framework;

namespace Jalbebex.Ttg.ViewModels
{
#pragma warning disable SA1402 // FileMayOnlyContainASingleType, this file contains one class and its collection

    /// <summary>
    /// View model for the student grades view.
    /// </summary>
    [Guid("9EEA709E-D88D-47EE-A539-2AC4E530E790")]
    public sealed class StudentGradesViewModel : TableWorkspaceViewModel
    {
        private StudentGradesCollection studentGrades;
        /// <summary>
        /// Holds the view's options; so far only the cell colouring switch, read through
        /// IsCellColorsEnabled.
        /// </summary>
        private Dialogs.ViewModels.OptionsViewModel<StudentGradesViewModel> optionsViewModel;
        private SchoolClass currentSchoolClass;
        private ObservableCollection<SchoolClass> schoolClasses;
        private ObservableCollection<StudentGrades> selectedStudentGrades;
        private ICommand gotoPreviousCommand;
        private ICommand gotoNextCommand;
        private ICommand resizeGradeColumnsCommand;
        private ICommand openOptionsCommand;
        private ICommand setHistoryVisibilityCommand;
        private StudentGrades currentStudentGrades;
        /// <summary>
        /// Set only through ShowHistory, whose setter rebuilds the rows so that history rows appear
        /// or disappear.
        /// </summary>
        private bool showHistory;
        /// <summary>
        /// View that was active before the history view was switched on, restored when history is
        /// turned off or on Load; null falls back to "Standard".
        /// </summary>
        private string previousView;
        private ICommand roundCommand;

        /// <summary>
        /// PreloadView stays null here, which makes IsGradesView true; the absence view is removed
        /// from the views offered in the grades view.
        /// </summary>
        public StudentGradesViewModel()
        {
            this.SchoolClasses = new ObservableCollection<SchoolClass>();
            this.StudentGrades = new StudentGradesCollection();
            this.SelectedStudentGrades = new ObservableCollection<StudentGrades>();

            this.Title = "Notenübersicht";
            this.HelpId = "009";
            this.PreloadView = null;
            this.AvailableViews.Remove("Fehlzeiten");

            this.optionsViewModel = new Dialogs.ViewModels.OptionsViewModel<StudentGradesViewModel>();
            this.optionsViewModel.AddOption("IsCellColorsEnabled", "Zellen einfärben", true);
        }

        /// <summary>
        /// Passing "Fehlzeiten" turns the instance into the absence view: IsGradesView becomes
        /// false, rows are built in absence mode and history is unavailable.
        /// </summary>
        public StudentGradesViewModel(string viewName)
            : this()
        {
            Release.Validate<ArgumentNullException>(viewName != null);

            this.PreloadView = viewName;

            if (this.PreloadView == "Fehlzeiten")
            {
                this.Title = "Fehlzeiten";
            }
        }

        /// <summary>
        /// BeginDataUpdate and EndDataUpdate bracket each rebuild of the rows so that a listening
        /// grid can suspend its updates in between.
        /// </summary>
        public event EventHandler BeginDataUpdate;

        public event EventHandler EndDataUpdate;

        /// <summary>
        /// The Request events ask the view to act on the grid (column widths, column visibility,
        /// group expansion), which this class cannot reach directly.
        /// </summary>
        public event EventHandler RequestResizeGradeColumns;

        public event EventHandler<ColumnEventArguments> RequestShowColumn;

        public event EventHandler<ColumnEventArguments> RequestHideColumn;

        public event EventHandler RequestExpandAllGroups;

        public string PreloadView { get; private set; }

        public bool IsGradesView => this.PreloadView != "Fehlzeiten";

        /// <summary>
        /// A missing option value counts as enabled.
        /// </summary>
        public bool IsCellColorsEnabled => (bool)(this.optionsViewModel["IsCellColorsEnabled"] ?? true);

        public SchoolClass CurrentSchoolClass
        {
            get
            {
                return this.currentSchoolClass;
            }

            // Every change rebuilds the rows, even when the new value is null; setting the same
            // reference again does nothing, which ShowHistory and Load work around by assigning
            // null first.
            [NotNull]
            set
            {
                if (this.currentSchoolClass != value)
                {
                    this.RaiseBeginDataUpdate();

                    this.currentSchoolClass = value;
                    // Stores the selection in the shared Active state, which Load reads back to
                    // restore the class.
                    Active.SetSchoolClass(this.currentSchoolClass);

                    // The all-classes entry takes every student; any other value, including null,
                    // keeps only students whose SchoolClass matches.
                    if (this.currentSchoolClass == Wildcard.AllSchoolClasses)
                    {
                        this.StudentGrades.Fill(Student.Repository.Select(s =>
                            new StudentGrades(s, this.IsGradesView)));

                        // History rows are appended after the current rows and only in the grades
                        // view; a null class never gets history because AddHistory reads its
                        // ClassYear.
                        if (this.CanShowHistory && this.ShowHistory && this.CurrentSchoolClass != null)
                        {
                            this.AddHistory(Student.Repository);
                        }
                    }
                    else
                    {
                        this.StudentGrades.Fill(Student.Repository.Where(s =>
                            s.SchoolClass == this.CurrentSchoolClass).Select(s =>
                            new StudentGrades(s, this.IsGradesView)));

                        if (this.CanShowHistory && this.ShowHistory && this.CurrentSchoolClass != null)
                        {
                            this.AddHistory(Student.Repository.Where(s =>
                                s.SchoolClass == this.CurrentSchoolClass));
                        }
                    }

                    // Keeps the previously active student selected when it belongs to the new
                    // class, and otherwise falls back to the first row or to null for an empty
                    // class.
                    if (Active.Student != null && Active.Student.SchoolClass == this.currentSchoolClass)
                    {
                        this.CurrentStudentGrades =
                            this.StudentGrades.FirstOrDefault(s => s.Student == Active.Student) ??
                            this.StudentGrades.FirstOrDefault();
                    }
                    else
                    {
                        this.CurrentStudentGrades = this.StudentGrades.FirstOrDefault();
                    }

                    // The title is derived after the rows, e.g. class "7a" in the grades view
                    // gives "Notenübersicht der Klasse 7a".
                    if (this.CurrentSchoolClass == Wildcard.AllSchoolClasses)
                    {
                        this.Title = this.IsGradesView ? "Notenübersicht aller Klassen" : "Fehlzeiten aller Klassen";
                    }
                    else if (this.IsGradesView)
                    {
                        this.Title = this.CurrentSchoolClass != null && this.CurrentSchoolClass.ClassName != null 
                            ? "Notenübersicht der Klasse " + this.CurrentSchoolClass.ClassName : "Notenübersicht";
                    }
                    else
                    {
                        this.Title = this.CurrentSchoolClass != null && this.CurrentSchoolClass.ClassName != null
                            ? "Fehlzeiten der Klasse " + this.CurrentSchoolClass.ClassName : "Fehlzeiten";
                    }

                    // The change notice and EndDataUpdate come last, so listeners see the finished
                    // rows, current row and title together.
                    this.RaisePropertyChanged(nameof(this.CurrentSchoolClass));

                    this.RaiseEndDataUpdate();
                }
            }
        }

        public StudentGrades CurrentStudentGrades
        {
            get
            {
                return this.currentStudentGrades;
            }

            // The outgoing row is saved before the new one becomes current, so edits are not lost
            // when the user moves to another student.
            set
            {
                if (this.currentStudentGrades != value)
                {
                    if (this.currentStudentGrades != null)
                    {
                        this.currentStudentGrades.Save();
                    }

                    this.currentStudentGrades = value;
                    this.RaisePropertyChanged(nameof(this.CurrentStudentGrades));

                    if (this.currentStudentGrades != null)
                    {
                        // A null value clears the current row but leaves the Active student
                        // unchanged.
                        Active.SetStudent(this.currentStudentGrades.Student);
                    }
                }
            }
        }

        public StudentGradesCollection StudentGrades
        {
            get
            {
                return this.studentGrades;
            }

            private set
            {
                if (this.studentGrades != value)
                {
                    this.studentGrades = value;
                    this.RaisePropertyChanged(nameof(this.StudentGrades));
                }
            }
        }

        /// <summary>
        /// History rows exist only in the grades view.
        /// </summary>
        public bool CanShowHistory => this.IsGradesView;

        public bool ShowHistory
        {
            get
            {
                return this.showHistory;
            }

            set
            {
                if (this.showHistory != value)
                {
                    this.showHistory = value;
                    this.RaisePropertyChanged(nameof(this.ShowHistory));

                    // Update grid on a data changed event.
                    SchoolClass schoolClass = this.CurrentSchoolClass;
                    // Assigning null and then the old class forces the CurrentSchoolClass setter
                    // to rebuild the rows with or without history.
                    this.CurrentSchoolClass = null;
                    this.CurrentSchoolClass = schoolClass;
                }
            }
        }

        public ObservableCollection<SchoolClass> SchoolClasses
        {
            get
            {
                return this.schoolClasses;
            }

            private set
            {
                if (this.schoolClasses != value)
                {
                    this.schoolClasses = value;

                    // Ensures the all-classes wildcard sits at index 0 of a newly assigned list,
                    // by reference, so it is never added twice.
                    if (!this.schoolClasses.ContainsReference(Wildcard.AllSchoolClasses))
                    {
                        this.schoolClasses.Insert(0, Wildcard.AllSchoolClasses);
                    }

                    this.RaisePropertyChanged(nameof(this.SchoolClasses));
                }
            }
        }

        public ObservableCollection<StudentGrades> SelectedStudentGrades
        {
            get
            {
                return this.selectedStudentGrades;
            }

            set
            {
                if (this.selectedStudentGrades != value)
                {
                    this.selectedStudentGrades = value;
                    this.RaisePropertyChanged(nameof(this.SelectedStudentGrades));
                }
            }
        }

        public ICommand GotoPreviousCommand
        {
            get
            {
                // Commands are created lazily on first access and then reused; the Can methods act
                // as their enable conditions.
                return this.gotoPreviousCommand ??
                    (this.gotoPreviousCommand = new RelayCommand(_ => this.GotoPrevious(), _ => this.CanGotoPrevious(), "Vorige Klasse"));
            }
        }

        public ICommand GotoNextCommand
        {
            get
            {
                return this.gotoNextCommand ??
                    (this.gotoNextCommand = new RelayCommand(_ => this.GotoNext(), _ => this.CanGotoNext(), "Nächste Klasse"));
            }
        }

        public ICommand ResizeGradeColumnsCommand
        {
            get
            {
                return this.resizeGradeColumnsCommand ??
                    (this.resizeGradeColumnsCommand = new RelayCommand(this.ResizeGradeColumns, null, "Spaltenbreite"));
            }
        }

        public ICommand OpenOptionsCommand
        {
            get
            {
                return this.openOptionsCommand ??
                    (this.openOptionsCommand = new RelayCommand(this.OpenOptions, null, "Optionen"));
            }
        }

        public ICommand SetHistoryVisibilityCommand
        {
            get
            {
                return this.setHistoryVisibilityCommand ??
                    (this.setHistoryVisibilityCommand = new RelayCommand(this.SetHistoryVisibility, _ => this.CanShowHistory, null));
            }
        }

        public ICommand RoundCommand
        {
            get
            {
                return this.roundCommand ??
                    (this.roundCommand = new RelayCommand(this.Round, this.CanRound, "Noten runden"));
            }
        }

        /// <summary>
        /// Asks first; cancelling leaves everything untouched. Saving before rounding makes pending
        /// edits of the current row part of the rounding, and the reload afterwards shows the
        /// rounded values.
        /// </summary>
        private void Round(object parameter)
        {
            if (!Dialog.ShowQuestion("Möchten Sie die Noten runden?", "Die Noten werden für die gewählte Klasse und das aktuelle Halbjahr auf ganze Zahlen gerundet.", "Noten runden", "Abbrechen", false))
            {
                return;
            }

            using (new WaitDialog("Die Noten werden gerundet..."))
            {
                this.Save();
                ReportCardViewModel.RoundGrades(this.CurrentSchoolClass);
                this.Load();
            }
        }

        private bool CanRound(object parameter)
        {
            return this.CurrentSchoolClass != null;
        }

        /// <summary>
        /// Leaving history mode first restores the normal view, since ShowHistory is reset to false
        /// before the class list is refilled.
        /// </summary>
        protected override void Load()
        {
            if (this.ShowHistory)
            {
                this.ShowHistory = false;
                this.CurrentView = this.previousView ?? "Standard";
            }

            this.optionsViewModel.Load();

            // Classes are sorted by year and then by name.
            this.SchoolClasses.Fill(
                from c in SchoolClass.Repository
                orderby c.ClassYear, c.ClassName
                select c);

            // Resetting to null makes the following assignment rebuild the rows even if the class
            // has not changed.
            this.CurrentSchoolClass = null;

            if (Active.SchoolClass != null)
            {
                this.CurrentSchoolClass = Active.SchoolClass;
            }
            else
            {
                this.CurrentSchoolClass = this.SchoolClasses.SecondOrFirstOrDefault();
            }

            // Mirrors the current row into the grid selection so that exactly that row appears
            // selected after loading.
            if (this.CurrentStudentGrades != null)
            {
                this.SelectedStudentGrades.Clear();
                this.SelectedStudentGrades.Add(this.CurrentStudentGrades);
            }
        }

        protected override void Save()
        {
            if (this.CurrentStudentGrades != null)
            {
                this.CurrentStudentGrades.Save();
            }
        }

        /// <summary>
        /// The student query is materialized once, because it is enumerated again for every class
        /// year and half-year below.
        /// </summary>
        private void AddHistory(System.Collections.Generic.IEnumerable<Student> students)
        {
            students = students.ToArray();

            // historyEnd is the lowest class year from 0 to 12 in which some grade subject is
            // visible, or 0 when none is.
            var historyEnd =
                Enumerable.Range(0, 13).FirstOrDefault(e => Subject.Repository.Any(s => s.IsGrade == true && s.GetVisibility(e) == true));

            // A class without a year is treated as year 13.
            int maxClassYear = this.CurrentSchoolClass.ClassYear ?? 13;

            // In the second half-year the first half-year of the current class year is already
            // history. E.g. year 7, term 2, historyEnd 5 adds rows for 7/1, 6/2, 6/1, 5/2 and 5/1
            // in that order.
            if ((int?)Setting.Get("Term") == 2)
            {
                this.StudentGrades.AddRange(students.Select(s =>
                    new StudentHistoryGrades(s, maxClassYear, 1)));
            }

            for (int classYear = maxClassYear - 1; classYear >= historyEnd; classYear--)
            {
                this.StudentGrades.AddRange(students.Select(s =>
                    new StudentHistoryGrades(s, classYear, 2)));

                this.StudentGrades.AddRange(students.Select(s =>
                    new StudentHistoryGrades(s, classYear, 1)));
            }
        }

        /// <summary>
        /// The view switch runs inside the same Begin/End bracket; the finally block makes sure the
        /// grid resumes updating even if the switch throws.
        /// </summary>
        private void SetHistoryVisibility(object parameter)
        {
            using (new WaitDialog("Die Ansicht wird gewechselt..."))
            {
                this.RaiseBeginDataUpdate();

                try
                {
                    this.ShowHistory = parameter as string == bool.TrueString;

                    if (this.ShowHistory)
                    {
                        // The current view is remembered before switching, so turning history off
                        // returns to it.
                        this.previousView = this.CurrentView;

                        string viewModelName = this.GetType().Name.Replace("ViewModel", string.Empty);
                        string historyViewFile = Path.Combine(Path.Combine(Folder.DynamicViews, viewModelName), "Historienansicht.xml");

                        // The history layout is read from the dynamic views folder; when it is
                        // missing there, the static copy is copied in first.
                        if (!File.Exists(historyViewFile))
                        {
                            string staticHistoryViewFile = Path.Combine(Path.Combine(RelativeFolder.StaticViews, viewModelName), "Historienansicht.xml");

                            MainData.CopyFile(staticHistoryViewFile, historyViewFile, true);
                        }

                        this.CurrentView = "Historienansicht";
                    }
                    else
                    {
                        this.CurrentView = this.previousView ?? "Standard";
                    }
                }
                finally
                {
                    this.RaiseEndDataUpdate();
                }

                // Runs after EndDataUpdate so that the groups are expanded on the rebuilt grid.
                this.RaiseRequestExpandAllGroups();
            }
        }

        /// <summary>
        /// Relies on CanGotoPrevious through the command, which only enables it when the current
        /// class is not first; identity comparison is used to find the position.
        /// </summary>
        private void GotoPrevious()
        {
            int index = this.SchoolClasses.IndexOfReference(this.CurrentSchoolClass);
            index--;
            this.CurrentSchoolClass = this.SchoolClasses[index];
        }

        private bool CanGotoPrevious()
        {
            return this.SchoolClasses.IndexOfReference(this.CurrentSchoolClass) > 0;
        }

        private void GotoNext()
        {
            int index = this.SchoolClasses.IndexOfReference(this.CurrentSchoolClass);
            index++;
            this.CurrentSchoolClass = this.SchoolClasses[index];
        }

        /// <summary>
        /// With the wildcard at index 0, the last position in the list is the last real class.
        /// </summary>
        private bool CanGotoNext()
        {
            return this.SchoolClasses.IndexOfReference(this.CurrentSchoolClass) < this.SchoolClasses.Count - 1;
        }

        private void ResizeGradeColumns(object parameter)
        {
            this.RaiseRequestResizeGradeColumns();
        }

        /// <summary>
        /// The handler is copied to a local first so that an unsubscribe between the null check and
        /// the call cannot cause a null call.
        /// </summary>
        private void RaiseRequestResizeGradeColumns()
        {
            EventHandler handler = this.RequestResizeGradeColumns;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void RaiseRequestShowColumn(string fieldName)
        {
            EventHandler<ColumnEventArguments> handler = this.RequestShowColumn;

            if (handler != null)
            {
                handler(this, new ColumnEventArguments(fieldName));
            }
        }

        private void RaiseRequestHideColumn(string fieldName)
        {
            EventHandler<ColumnEventArguments> handler = this.RequestHideColumn;

            if (handler != null)
            {
                handler(this, new ColumnEventArguments(fieldName));
            }
        }

        private void RaiseBeginDataUpdate()
        {
            EventHandler handler = this.BeginDataUpdate;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void RaiseEndDataUpdate()
        {
            EventHandler handler = this.EndDataUpdate;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void RaiseRequestExpandAllGroups()
        {
            this.RequestExpandAllGroups?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Result 0 is the first button, "Übernehmen"; any other answer discards the dialog
        /// changes. Accepting saves the options and then saves and reloads the workspace so the
        /// grid uses the new settings.
        /// </summary>
        private void OpenOptions(object parameter)
        {
            var view = new OptionsView();
            var result = Dialog.Show(this.optionsViewModel, view, "Übernehmen", "Nicht übernehmen");

            if (result == 0)
            {
                this.optionsViewModel.Save();
                ((IPersistent)this).Save();
                ((IPersistent)this).Load();
            }
        }
    }

    /// <summary>
    /// Supplies the grid's columns by itself, because the number of subject columns depends on the
    /// subject repository.
    /// </summary>
    public class StudentGradesCollection : ObservableCollection<StudentGrades>, System.ComponentModel.ITypedList
    {
        public string GetListName(System.ComponentModel.PropertyDescriptor[] listAccessors)
        {
            return "Notenübersicht";
        }

        /// <summary>
        /// Fixed columns come from the public properties of StudentGrades without "Student" and
        /// "Item", the name an indexer has under reflection; each grade subject then adds a column
        /// named after the subject.
        /// </summary>
        public System.ComponentModel.PropertyDescriptorCollection GetItemProperties(System.ComponentModel.PropertyDescriptor[] listAccessors)
        {
            var columns = new System.Collections.Generic.List<System.ComponentModel.PropertyDescriptor>();

            columns.AddRange(
                from p in typeof(StudentGrades).GetProperties()
                where p.Name != "Student" &&
                      p.Name != "Item"
                select new StudentGradesPropertyDescriptor(p.Name, p.PropertyType));

            columns.AddRange(
                from s in Subject.Repository
                where s.IsGrade == true
                select new StudentGradesPropertyDescriptor(s.Name));

            return new System.ComponentModel.PropertyDescriptorCollection(columns.ToArray());
        }
    }

    public class StudentGradesPropertyDescriptor : System.ComponentModel.PropertyDescriptor
    {
        /// <summary>
        /// The type is null for subject columns; those are read and written through the
        /// StudentGrades indexer as strings.
        /// </summary>
        private readonly System.Type type;

        public StudentGradesPropertyDescriptor(string name, System.Type type = null)
            : base(name, null)
        {
            this.type = type;
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        /// <summary>
        /// Property columns are read by reflection on each call, looking the property up by the
        /// descriptor's name.
        /// </summary>
        public override object GetValue(object component)
        {
            if (this.type != null)
            {
                var property = typeof(StudentGrades).GetProperty(this.Name);
                Release.Require(property != null);

                return property.GetValue(component, null);
            }

            return ((StudentGrades)component)[this.Name];
        }

        public override void ResetValue(object component)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Subject values are cast to string, so a subject column can only take string values or
        /// null.
        /// </summary>
        public override void SetValue(object component, object value)
        {
            if (this.type != null)
            {
                var property = typeof(StudentGrades).GetProperty(this.Name);
                Release.Require(property != null);

                property.SetValue(component, value, null);
            }
            else
            {
                ((StudentGrades)component)[this.Name] = (string)value;
            }
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }

        public override System.Type ComponentType => typeof(StudentGrades);

        public override bool IsReadOnly => false;

        /// <summary>
        /// Subject columns report string as their type, matching the indexer's values.
        /// </summary>
        public override System.Type PropertyType => this.type ?? typeof(string);
    }
}
