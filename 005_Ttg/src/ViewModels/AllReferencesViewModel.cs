/*
 * Backs a workspace that lists students from class year 3 upward, either one class at a time or
 * all classes together, and wraps each student in a ReferenceViewModel. It also keeps a
 * per-school-type count of the trends or recommendations entered. Choosing a class rebuilds the
 * student list, moves the current row and records both in Active. Leaving a row that has changed
 * saves it first. Load reads the chosen class, six dates, two view flags and two limits from
 * settings, and Save writes them back. The print commands open a selection dialog and pass the
 * chosen students to list, label, transition or template reports; the template path renders,
 * archives and prints or merges one document per student.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Drawing;
using DevExpress.XtraReports.UI;
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.BusinessLogicLayer.VirtualModels;
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.Dialogs.ViewModels;
using Jalbebex.Ttg.Dialogs.Views;
using Jalbebex.Ttg.Engine;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;
using NotNullAttribute = Jalbebex.Ttg.Engine.Diagnostics.NotNullAttribute;
using Jalbebex.Ttg.Engine.Extensions;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.Threading;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Engine.UI.ViewModels;
using Jalbebex.Ttg.Engine.UI.Views;
using Jalbebex.Ttg.Extensions;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.Reporting;
using Jalbebex.Ttg.Views;
using Jalbebex.Ttg.Text.Resources;

namespace Jalbebex.Ttg.ViewModels
{
    /// <summary>
    /// Overrides Load, Save and ValidateProperty of TableWorkspaceViewModel and calls its
    /// LoadValue, SaveValue and CreateOrGetCommand helpers.
    /// </summary>
    public sealed class AllReferencesViewModel : TableWorkspaceViewModel
    {
        #region Private Fields

        private ObservableCollection<ReferenceViewModel> students;
        private ObservableCollection<ReferenceViewModel> selectedStudents;
        /// <summary>
        /// Set in Load from the reference-module registration check. The preview helpers receive
        /// it, and while it is false the template output gets the demo watermark.
        /// </summary>
        private bool isRegistred;
        private SchoolClass currentSchoolClass;
        private ReferenceViewModel currentStudent;
        private bool showCommonInformation;
        private bool showLimits;
        /// <summary>
        /// Lower threshold. The property setters keep it strictly below intermediateSchoolLimit.
        /// </summary>
        private decimal grammarSchoolLimit;
        private decimal intermediateSchoolLimit;
        /// <summary>
        /// Built by UpdateSummaryText from the current rows, not edited directly.
        /// </summary>
        private string summaryText;

        /// <summary>
        /// Command backing fields. Each is created on first access by its property and then reused.
        /// </summary>
        private ICommand gotoPreviousCommand;
        private ICommand gotoNextCommand;
        private ICommand showReportPreviewCommand;
        private ICommand showPrepressCommand;
        private ICommand showAdditionalReportPreviewCommand;
        private ICommand showConsultationReportPreviewCommand;
        private ICommand showActivityReportPreviewCommand;
        private ICommand showSchoolManagerCommand;
        private ICommand showSchoolTypeManagerCommand;
        private ICommand openArchiveCommand;
        private ICommand setTrendCommand;

        /// <summary>
        /// Term dates. Null means nothing was entered here, and null values are neither loaded over
        /// nor written to settings.
        /// </summary>
        private DateTime? firstConferenceDate;
        private DateTime? firstIssueDate;
        private DateTime? firstReceiptDate;
        private DateTime? secondConferenceDate;
        private DateTime? secondIssueDate;
        private DateTime? secondReceiptDate;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates every collection up front so bindings never see null. Assigning SchoolClasses
        /// here also puts the all-classes wildcard at index 0 through its setter.
        /// </summary>
        public AllReferencesViewModel()
        {
            SchoolClasses = new ObservableCollection<SchoolClass>();
            Students = new ObservableCollection<ReferenceViewModel>();
            SelectedStudents = new ObservableCollection<ReferenceViewModel>();
            // The two list editors are created once and reused by ShowSchoolManager and
            // ShowSchoolTypeManager, so each dialog reopens the same instance.
            SchoolTypesViewModel = new CustomListViewModel("SchoolTypes");
            SchoolNamesViewModel = new CustomListViewModel("SchoolNames");

            Title = "Laufbahn";
            HelpId = "00A";
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Raised after GrammarSchoolLimit or IntermediateSchoolLimit accepts a new value. A
        /// rejected value raises nothing.
        /// </summary>
        public event EventHandler LimitsChanged;

        #endregion

        #region Public Properties

        /// <summary>
        /// All six date properties follow one pattern: they store and notify only when the value
        /// differs, so re-assigning an unchanged date in Load raises no notification.
        /// </summary>
        public DateTime? FirstConferenceDate
        {
            get { return firstConferenceDate; }
            set
            {
                if (firstConferenceDate != value)
                {
                    firstConferenceDate = value;
                    RaisePropertyChanged(nameof(FirstConferenceDate));
                }
            }
        }

        public DateTime? FirstIssueDate
        {
            get { return firstIssueDate; }
            set
            {
                if (firstIssueDate != value)
                {
                    firstIssueDate = value;
                    RaisePropertyChanged(nameof(FirstIssueDate));
                }
            }
        }

        public DateTime? FirstReceiptDate
        {
            get { return firstReceiptDate; }
            set
            {
                if (firstReceiptDate != value)
                {
                    firstReceiptDate = value;
                    RaisePropertyChanged(nameof(FirstReceiptDate));
                }
            }
        }

        public DateTime? SecondConferenceDate
        {
            get { return secondConferenceDate; }
            set
            {
                if (secondConferenceDate != value)
                {
                    secondConferenceDate = value;
                    RaisePropertyChanged(nameof(SecondConferenceDate));
                }
            }
        }

        public DateTime? SecondIssueDate
        {
            get { return secondIssueDate; }
            set
            {
                if (secondIssueDate != value)
                {
                    secondIssueDate = value;
                    RaisePropertyChanged(nameof(SecondIssueDate));
                }
            }
        }

        public DateTime? SecondReceiptDate
        {
            get { return secondReceiptDate; }
            set
            {
                if (secondReceiptDate != value)
                {
                    secondReceiptDate = value;
                    RaisePropertyChanged(nameof(SecondReceiptDate));
                }
            }
        }

        public CustomListViewModel SchoolTypesViewModel
        {
            get;
            private set;
        }

        public CustomListViewModel SchoolNamesViewModel
        {
            get;
            private set;
        }

        public string SummaryText
        {
            get
            {
                return summaryText;
            }
            set
            {
                if (summaryText != value)
                {
                    summaryText = value;
                    RaisePropertyChanged(nameof(SummaryText));
                }
            }
        }

        /// <summary>
        /// Choosing a class rebuilds the whole student view. The setter records the class in
        /// Active, wraps the matching students, hooks summary updates, selects the first row and
        /// sets the title.
        /// </summary>
        public SchoolClass CurrentSchoolClass
        {
            get
            {
                return currentSchoolClass;
            }
            [NotNull]
            set
            {
                // Because of this equality guard, assigning the same class again does nothing.
                // Load resets the class to null first to force a rebuild.
                if (currentSchoolClass != value)
                {
                    currentSchoolClass = value;
                    RaisePropertyChanged(nameof(CurrentSchoolClass));

                    Active.SetSchoolClass(currentSchoolClass);

                    var list = new List<ReferenceViewModel>();
                    // The wildcard matches no single class. It selects students from every class
                    // whose ClassYear is at least 3, and each ReferenceViewModel still receives
                    // the wildcard as its class.
                    if (currentSchoolClass == Wildcard.AllSchoolClasses)
                    {
                        list.AddRange(Student.Repository.Where(s => s.SchoolClass.ClassYear >= 3).Select(s => new ReferenceViewModel(this, currentSchoolClass, s)));
                    }
                    else
                    {
                        list.AddRange(Student.Repository.Where(s => s.SchoolClass == CurrentSchoolClass).Select(s => new ReferenceViewModel(this, currentSchoolClass, s)));
                    }

                    Students.Fill(list);

                    // Every new row recalculates the summary on any property change, so the counts
                    // follow edits to Trend or Recommendation. Handlers are attached only to the
                    // rows just created.
                    foreach (var student in Students)
                    {
                        student.PropertyChanged += (s, a) => { UpdateSummaryText(); };
                    }

                    UpdateSummaryText();

                    // Moving to the first row goes through the CurrentStudent setter. That setter
                    // saves a changed row from the previous list, which is still held in the field
                    // even though Students was refilled.
                    CurrentStudent = Students.FirstOrDefault();

                    if (CurrentSchoolClass == Wildcard.AllSchoolClasses)
                    {
                        Title = "Laufbahnübersicht für alle Klassen";
                    }
                    else
                    {
                        // A null class, or a class with no name, falls back to the plain title.
                        Title = CurrentSchoolClass != null && CurrentSchoolClass.ClassName != null ? "Laufbahnübersicht für Klasse " + CurrentSchoolClass.ClassName : "Laufbahnübersicht";
                    }
                }
            }
        }

        /// <summary>
        /// Switching rows is also the point where edits are persisted and where Active learns the
        /// selected student.
        /// </summary>
        public ReferenceViewModel CurrentStudent
        {
            get
            {
                return currentStudent;
            }
            set
            {
                if (currentStudent != value)
                {
                    // The outgoing row is saved before the field is replaced. This is what keeps
                    // edits when the user moves between rows or classes without an explicit Save.
                    if (currentStudent != null && currentStudent.HasChanged)
                    {
                        currentStudent.Save();
                    }
                    currentStudent = value;
                    // A null value clears the field but leaves Active's student as it was.
                    if (currentStudent != null)
                    {
                        Active.SetStudent(currentStudent.Student);
                    }
                    RaisePropertyChanged(nameof(CurrentStudent));
                }
            }
        }

        public ObservableCollection<ReferenceViewModel> Students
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
                    RaisePropertyChanged(nameof(Students));
                }
            }
        }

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

                    // The wildcard is checked by reference and inserted only when absent, always
                    // at index 0, so navigation indices treat it as the first entry.
                    if (!schoolClasses.ContainsReference(Wildcard.AllSchoolClasses))
                    {
                        schoolClasses.Insert(0, Wildcard.AllSchoolClasses);
                    }
                    RaisePropertyChanged(nameof(SchoolClasses));
                }
            }
        }

        public ObservableCollection<ReferenceViewModel> SelectedStudents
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
                    RaisePropertyChanged(nameof(SelectedStudents));
                }
            }
        }

        public bool ShowCommonInformation
        {
            get
            {
                return showCommonInformation;
            }
            set
            {
                if (showCommonInformation != value)
                {
                    showCommonInformation = value;
                    RaisePropertyChanged(nameof(ShowCommonInformation));
                }
            }
        }

        public bool ShowLimits
        {
            get
            {
                return showLimits;
            }
            set
            {
                if (showLimits != value)
                {
                    showLimits = value;
                    RaisePropertyChanged(nameof(ShowLimits));
                }
            }
        }

        /// <summary>
        /// Accepts only values strictly below IntermediateSchoolLimit; other values are dropped
        /// silently. In Load, both limits start at 0: intermediate 3.00 is accepted first because
        /// 3.00 &gt; 0, then grammar 2.00 because 2.00 &lt; 3.00. In the reverse order, 2.00 &lt; 0
        /// would fail and the grammar limit would stay 0.
        /// </summary>
        public decimal GrammarSchoolLimit
        {
            get
            {
                return grammarSchoolLimit;
            }
            set
            {
                if (grammarSchoolLimit != value && value < IntermediateSchoolLimit)
                {
                    grammarSchoolLimit = value;
                    RaisePropertyChanged(nameof(GrammarSchoolLimit));
                    RaiseLimitsChanged();
                }
            }
        }

        /// <summary>
        /// Mirror rule: only values strictly above GrammarSchoolLimit are kept. Through these
        /// setters the two limits can never become equal or cross.
        /// </summary>
        public decimal IntermediateSchoolLimit
        {
            get
            {
                return intermediateSchoolLimit;
            }
            set
            {
                if (intermediateSchoolLimit != value && value > GrammarSchoolLimit)
                {
                    intermediateSchoolLimit = value;
                    RaisePropertyChanged(nameof(IntermediateSchoolLimit));
                    RaiseLimitsChanged();
                }
            }
        }
        /// <summary>
        /// Reads the Term setting on every access. Term 1 speaks of a trend; any other value, null
        /// included, speaks of a recommendation, which matches the field SetTrend writes.
        /// </summary>
        public string TrendCommandTooltip
        {
            get
            {
                var term = (int?)Setting.Get("Term");

                if (term == 1)
                {
                    return "Übernimmt die berechnete Tendenz für alle Schüler der aktuellen Klasse als Trend";
                }
                else
                {
                    return "Übernimmt die berechnete Tendenz für alle Schüler der aktuellen Klasse als Empfehlung";
                }
            }
        }
        /// <summary>
        /// Uses the same term rule as TrendCommandTooltip, so the button text and tooltip always
        /// name the same target.
        /// </summary>
        public string TrendCommandText
        {
            get
            {
                var term = (int?)Setting.Get("Term");

                if (term == 1)
                {
                    return "Tendenz für alle Schüler als Trend übernehmen";
                }
                else
                {
                    return "Tendenz für alle Schüler als Empfehlung übernehmen";
                }
            }
        }

        /// <summary>
        /// Each navigation command is paired with a CanGoto check, so the view can disable it at
        /// either end of SchoolClasses.
        /// </summary>
        public ICommand GotoPreviousCommand => gotoPreviousCommand ?? (gotoPreviousCommand = new RelayCommand(p => GotoPrevious(), p => CanGotoPrevious(), "Vorige Klasse"));

        public ICommand GotoNextCommand => gotoNextCommand ?? (gotoNextCommand = new RelayCommand(p => GotoNext(), p => CanGotoNext(), "Nächste Klasse"));

        public ICommand ShowReportPreviewCommand => showReportPreviewCommand ?? (showReportPreviewCommand = new RelayCommand(ShowReportPreview));

        public ICommand ShowPrepressCommand => showPrepressCommand ?? (showPrepressCommand = new RelayCommand(ShowPrepress));

        public ICommand ShowAdditionalReportPreviewCommand => showAdditionalReportPreviewCommand ?? (showAdditionalReportPreviewCommand = new RelayCommand(ShowAdditionalReportPreview));

        public ICommand ShowConsultationReportPreviewCommand => showConsultationReportPreviewCommand ?? (showConsultationReportPreviewCommand = new RelayCommand(ShowConsultationReportPreview));

        /// <summary>
        /// Uses the base CreateOrGetCommand helper instead of a backing field like the other
        /// commands.
        /// </summary>
        public ICommand ShowTransitionReportCommand => CreateOrGetCommand(ShowTransitionReport);

        public ICommand ShowActivityReportPreviewCommand => showActivityReportPreviewCommand ?? (showActivityReportPreviewCommand = new RelayCommand(ShowActivityReportPreview));

        public ICommand ShowSchoolManagerCommand => showSchoolManagerCommand ?? (showSchoolManagerCommand = new RelayCommand(ShowSchoolManager));

        public ICommand ShowSchoolTypeManagerCommand => showSchoolTypeManagerCommand ?? (showSchoolTypeManagerCommand = new RelayCommand(ShowSchoolTypeManager));

        public ICommand OpenArchiveCommand => openArchiveCommand ?? (openArchiveCommand = new RelayCommand(OpenArchive));

        public ICommand SetTrendCommand => setTrendCommand ?? (setTrendCommand = new RelayCommand(SetTrend));

        #endregion

        #region Protected Methods


        /// <summary>
        /// Order matters here. The registration flag and class list come first, the active student
        /// is captured before the class change overwrites Active, then the student is restored, and
        /// only then are dates, flags and limits read.
        /// </summary>
        protected override void Load()
        {
            isRegistred = Registration.VerifyReferenceModule();
            // Only class years 3 and 4 are offered, ordered by year and then by name.
            SchoolClasses.Fill(SchoolClass.Repository.Where(c => c.ClassYear >= 3 && c.ClassYear <= 4).OrderBy(c => c.ClassYear).ThenBy(c => c.ClassName));

            // Captured now because setting CurrentSchoolClass below moves CurrentStudent, which
            // calls Active.SetStudent and replaces the active student.
            var activeStudent = Active.Student;

            // Resetting to null makes the next assignment differ from the stored field, so the
            // setter rebuilds the list even when the same class is chosen again.
            CurrentSchoolClass = null;
            // The active class is reused only when its year is 3 or above; otherwise the class is
            // picked from SchoolClasses.
            if (Active.SchoolClass != null && Active.SchoolClass.ClassYear >= 3)
            {
                CurrentSchoolClass = Active.SchoolClass;
            }
            else
            {
                CurrentSchoolClass = SchoolClasses.SecondOrFirstOrDefault();
            }

            // The remembered student is reselected only if it belongs to the chosen class;
            // otherwise the first row is taken.
            if (activeStudent != null && activeStudent.SchoolClass == CurrentSchoolClass)
            {
                CurrentStudent = Students.FirstOrDefault(s => s.Student == activeStudent);
            }
            else
            {
                CurrentStudent = Students.FirstOrDefault();
            }

            // The current row also becomes the only entry of the multi-selection, so both
            // selections start in step.
            if (CurrentStudent != null)
            {
                SelectedStudents.Clear();
                SelectedStudents.Add(CurrentStudent);
            }

            // Each stored date is applied only when present, so a missing setting leaves the field
            // unchanged instead of clearing it.
            var firstConferenceDate = (DateTime?)Setting.Get("FirstConferenceDate");

            if (firstConferenceDate.HasValue)
            {
                this.FirstConferenceDate = firstConferenceDate;
            }

            var firstIssueDate = (DateTime?)Setting.Get("FirstIssueDate");

            if (firstIssueDate.HasValue)
            {
                this.FirstIssueDate = firstIssueDate;
            }

            var firstReceiptDate = (DateTime?)Setting.Get("FirstReceiptDate");

            if (firstReceiptDate.HasValue)
            {
                this.FirstReceiptDate = firstReceiptDate;
            }

            var secondConferenceDate = (DateTime?)Setting.Get("SecondConferenceDate");

            if (secondConferenceDate.HasValue)
            {
                this.SecondConferenceDate = secondConferenceDate;
            }

            var secondIssueDate = (DateTime?)Setting.Get("SecondIssueDate");

            if (secondIssueDate.HasValue)
            {
                this.SecondIssueDate = secondIssueDate;
            }

            var secondReceiptDate = (DateTime?)Setting.Get("SecondReceiptDate");

            if (secondReceiptDate.HasValue)
            {
                this.SecondReceiptDate = secondReceiptDate;
            }

            // Anything other than a stored true, including a missing value, turns the flag off.
            ShowCommonInformation = (bool?)LoadValue("ShowCommonInformation") == true;
            ShowLimits = (bool?)LoadValue("ShowLimits") == true;

            // Intermediate is assigned before grammar because each setter checks against the other
            // limit. The defaults are 3.00 and 2.00 when the settings hold nothing.
            IntermediateSchoolLimit = (decimal?)Setting.Get("IntermediateSchoolLimit") ?? 3.00m;
            GrammarSchoolLimit = (decimal?)Setting.Get("GrammarSchoolLimit") ?? 2.00m;
        }

        /// <summary>
        /// Persists the current row, the dates, the two view flags and the limits. Other changed
        /// rows were saved when the user left them.
        /// </summary>
        protected override void Save()
        {
            if (CurrentStudent != null)
            {
                CurrentStudent.Save();
            }

            UpdateGlobalDates();

            SaveValue("ShowCommonInformation", ShowCommonInformation);
            SaveValue("ShowLimits", ShowLimits);

            Setting.Set("IntermediateSchoolLimit", IntermediateSchoolLimit);
            Setting.Set("GrammarSchoolLimit", GrammarSchoolLimit);
        }

        /// <summary>
        /// Writes only dates that have a value, so clearing a date here leaves the earlier stored
        /// value in place. The preview and print paths call it first so the settings hold the dates
        /// shown in this view.
        /// </summary>
        private void UpdateGlobalDates()
        {
            if (FirstConferenceDate.HasValue)
                Setting.Set("FirstConferenceDate", FirstConferenceDate);

            if (FirstIssueDate.HasValue)
                Setting.Set("FirstIssueDate", FirstIssueDate);

            if (FirstReceiptDate.HasValue)
                Setting.Set("FirstReceiptDate", FirstReceiptDate);

            if (SecondConferenceDate.HasValue)
                Setting.Set("SecondConferenceDate", SecondConferenceDate);

            if (SecondIssueDate.HasValue)
                Setting.Set("SecondIssueDate", SecondIssueDate);

            if (SecondReceiptDate.HasValue)
                Setting.Set("SecondReceiptDate", SecondReceiptDate);
        }

        /// <summary>
        /// Moves by position in SchoolClasses, found by reference. With [wildcard, 3a, 3b, 4a] and
        /// 3b current, index 2 becomes 1, and 3a is selected through the setter, which rebuilds the
        /// list. CanGotoPrevious keeps the index above 0.
        /// </summary>
        private void GotoPrevious()
        {
            var current = SchoolClasses.IndexOfReference(CurrentSchoolClass);
            current--;
            CurrentSchoolClass = SchoolClasses[current];
        }

        private bool CanGotoPrevious()
        {
            return SchoolClasses.IndexOfReference(CurrentSchoolClass) > 0;
        }

        /// <summary>
        /// Same as GotoPrevious but one position forward; CanGotoNext keeps the index below the
        /// last entry.
        /// </summary>
        private void GotoNext()
        {
            var current = SchoolClasses.IndexOfReference(CurrentSchoolClass);
            current++;
            CurrentSchoolClass = SchoolClasses[current];
        }

        private bool CanGotoNext()
        {
            // True while the current index is below Count - 1; with four classes that means
            // indices 0 to 2.
            return SchoolClasses.IndexOfReference(CurrentSchoolClass) < SchoolClasses.Count - 1;
        }

        /// <summary>
        /// Looks up a property of this view model by name. When it exists and a row is current, its
        /// value is checked by the current Student model's rule for the same property name;
        /// otherwise the base rule applies.
        /// </summary>
        protected override string ValidateProperty(string propertyName)
        {
            var propertyInfo = GetType().GetProperty(propertyName);

            if (propertyInfo != null && CurrentStudent != null)
            {
                var value = propertyInfo.GetValue(this, null);

                return CurrentStudent.Student.ValidatePropertyValue(propertyName, value);
            }
            return base.ValidateProperty(propertyName);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Opens the student selection dialog and, on confirmation, shows the trend list for the
        /// selected students. The preview's callback queues a new call with the same view model as
        /// parameter, so the dialog reopens with the earlier selection instead of a fresh one.
        /// </summary>
        private void ShowReportPreview(object parameter)
        {
            StudentPrepressViewModel viewModel;

            UpdateGlobalDates();

            if (parameter is StudentPrepressViewModel)
            {
                viewModel = (StudentPrepressViewModel)parameter;
            }
            else
            {
                // A fresh dialog starts with every student selected.
                viewModel = new StudentPrepressViewModel(false);
                viewModel.StudentSelection.SelectAllCommand.Execute(parameter);
            }

            var view = new StudentPrepressView();

            // Runs when the child window closes. Only a true result builds the report, and the
            // StudentData sequence is materialized with ToList before the report receives it.
            var action = new Action<bool?>(result =>
            {
                if (result == true)
                {
                    var studentDataList = viewModel.StudentSelection.Students.Where(s => s.IsSelected).Select(s => new StudentData(s.Object));

                    // BeginInvoke queues the reopen on the UI thread instead of re-entering this
                    // method from inside the preview's callback.
                    Report.ShowListPreview("Trendübersicht", new StudentDataCollection(studentDataList.ToList()), () => { MainWindow.Instance.Dispatcher.BeginInvoke(new Action(() => ShowReportPreview(viewModel))); }, isRegistred);
                }
            });
            var childWindow = new ChildWindow(viewModel, view, "Druckvorschau", "Schließen", action);

            childWindow.ShowModal();
        }

        /// <summary>
        /// Uses the same round trip as ShowReportPreview with two differences: a fresh dialog
        /// preselects only the active student, and each selected student becomes its own
        /// single-entry collection for the label report.
        /// </summary>
        private void ShowAdditionalReportPreview(object parameter)
        {
            StudentPrepressViewModel viewModel;

            UpdateGlobalDates();

            if (parameter is StudentPrepressViewModel)
            {
                viewModel = (StudentPrepressViewModel)parameter;
            }
            else
            {
                viewModel = new StudentPrepressViewModel(false);
                var student = viewModel.StudentSelection.Students.FirstOrDefault(s => s.Object == Active.Student);

                if (student != null) student.IsSelected = true;
            }

            var view = new StudentPrepressView();
            var action = new Action<bool?>(result =>
            {
                if (result == true)
                {
                    var studentDataList = viewModel.StudentSelection.Students.Where(s => s.IsSelected).Select(s => new StudentDataCollection(new StudentData(s.Object)));

                    Report.ShowLabelPreview("Schülerbogen", studentDataList.ToList(), () => { MainWindow.Instance.Dispatcher.BeginInvoke(new Action(() => ShowAdditionalReportPreview(viewModel))); }, isRegistred);
                }
            });
            var childWindow = new ChildWindow(viewModel, view, "Druckvorschau", "Schließen", action);

            childWindow.ShowModal();
        }

        /// <summary>
        /// Same flow as ShowReportPreview, using the consultation list. A fresh dialog selects all
        /// students.
        /// </summary>
        private void ShowConsultationReportPreview(object parameter)
        {
            StudentPrepressViewModel viewModel;

            UpdateGlobalDates();

            if (parameter is StudentPrepressViewModel)
            {
                viewModel = (StudentPrepressViewModel)parameter;
            }
            else
            {
                viewModel = new StudentPrepressViewModel(false);
                viewModel.StudentSelection.SelectAllCommand.Execute(parameter);
            }

            var view = new StudentPrepressView();
            var action = new Action<bool?>(result =>
            {
                if (result == true)
                {
                    var studentDataList = viewModel.StudentSelection.Students.Where(s => s.IsSelected).Select(s => new StudentData(s.Object));

                    Report.ShowListPreview("Beratungstermine", new StudentDataCollection(studentDataList.ToList()), () => { MainWindow.Instance.Dispatcher.BeginInvoke(new Action(() => ShowConsultationReportPreview(viewModel))); }, isRegistred);
                }
            });
            var childWindow = new ChildWindow(viewModel, view, "Druckvorschau", "Schließen", action);

            childWindow.ShowModal();
        }

        /// <summary>
        /// Works on the current student only and returns without action when there is none. The
        /// report is loaded from that student, previewed, and saved by the callback the preview
        /// receives.
        /// </summary>
        private void ShowTransitionReport(object parameter)
        {
            if (CurrentStudent?.Student == null)
            {
                return;
            }

            var report = new TransitionReport();
            report.Load(CurrentStudent.Student);

            report.ShowTransitionPreview(() => {
                report.Save();
            });
        }

        /// <summary>
        /// Same flow as ShowReportPreview, using the performance list. A fresh dialog selects all
        /// students.
        /// </summary>
        private void ShowActivityReportPreview(object parameter)
        {
            StudentPrepressViewModel viewModel;

            UpdateGlobalDates();

            if (parameter is StudentPrepressViewModel)
            {
                viewModel = (StudentPrepressViewModel)parameter;
            }
            else
            {
                viewModel = new StudentPrepressViewModel(false);
                viewModel.StudentSelection.SelectAllCommand.Execute(parameter);
            }

            var view = new StudentPrepressView();
            var action = new Action<bool?>(result =>
            {
                if (result == true)
                {
                    var studentDataList = viewModel.StudentSelection.Students.Where(s => s.IsSelected).Select(s => new StudentData(s.Object));

                    Report.ShowListPreview("Leistungsübersicht", new StudentDataCollection(studentDataList.ToList()), () => { MainWindow.Instance.Dispatcher.BeginInvoke(new Action(() => ShowActivityReportPreview(viewModel))); }, isRegistred);
                }
            });
            var childWindow = new ChildWindow(viewModel, view, "Druckvorschau", "Schließen", action);

            childWindow.ShowModal();
        }

        /// <summary>
        /// Opens the template print dialog. A null parameter means a first call: a
        /// PrepressViewModel is created, loaded and preselected with the current student. Any other
        /// parameter is cast to PrepressViewModel, so other types throw.
        /// </summary>
        private void ShowPrepress(object parameter)
        {
            PrepressViewModel viewModel;

            UpdateGlobalDates();

            if (parameter == null)
            {
                viewModel = new PrepressViewModel("References", Folder.DynamicReferenceTemplates, false);
                viewModel.Load();

                if (CurrentStudent != null)
                {
                    var student = viewModel.StudentSelection.Students.FirstOrDefault(s => s.Object == CurrentStudent.Student);

                    if (student != null) student.IsSelected = true;
                }
            }
            else
            {
                viewModel = (PrepressViewModel)parameter;
            }

            var view = new PrepressView();
            var action = new Action<bool?>(result =>
            {
                // The dialog state is saved for every result, cancel included. Only a true result
                // builds documents.
                viewModel.Save();

                if (result == true)
                {
                    CreateMergedReport(viewModel);
                }
            });
            var childWindow = new ChildWindow(viewModel, view, "Druckvorschau", Strings.Close, action);

            childWindow.ShowModal();
        }

        /// <summary>
        /// Builds the student entries, then runs the rendering as a PrimaryJob. The pre-step
        /// remembers the default printer and reports the entry count, the main step renders and
        /// archives one document per entry and then prints it or adds its pages to mergedReport,
        /// and the post-step restores the printer.
        /// </summary>
        private void CreateMergedReport(PrepressViewModel prepressViewModel)
        {
            var mergedReport = new XtraReport();
            var selectedStudents = new List<StudentData>();
            var isParentGroup = false;

            // Address and salutation blocks are found by plain text search in the template file.
            // Their presence decides whether a second copy for another contact is produced.
            if (prepressViewModel.SelectedDetailTemplate != null)
            {
                var content = File.ReadAllText(prepressViewModel.SelectedDetailTemplate.Path);
                isParentGroup = content.Contains("[Anredeblock]") || content.Contains("[Adressblock]") ||
                                    content.Contains("[TitleBlock]") || content.Contains("[AddressBlock]") ||
                                    content.Contains("Anredeblock") ||
                                    content.Contains("Adressblock") || content.Contains("TitleBlock") ||
                                    content.Contains("AddressBlock");
            }

            foreach (var student in prepressViewModel.StudentSelection.Students)
            {
                if (student.IsSelected)
                {
                    // A student gets two entries only when the dialog asks for secondary contacts,
                    // the secondary address is set and differs from the primary one, and the
                    // template has such a block. For example, three selected students with one
                    // distinct secondary address give four entries.
                    if (prepressViewModel.IsPrintSecondaryContactEnabled && !string.IsNullOrWhiteSpace(student.Object.SecondaryContactAddress) && !student.Object.PrimaryContactAddress.Equals(student.Object.SecondaryContactAddress) && isParentGroup)
                    {
                        //Double Print for Primary and Secondary
                        var primaryStudent = new StudentData(student.Object, isSecondaryContactEnabled: false);
                        selectedStudents.Add(primaryStudent);

                        var secondaryStudent = new StudentData(student.Object, isSecondaryContactEnabled: true);
                        selectedStudents.Add(secondaryStudent);
                    }
                    else
                    {
                        selectedStudents.Add(new StudentData(student.Object));
                    }
                }
            }

            // Set inside preProcessAction and read by the later steps, which share it through the
            // closure.
            string defaultPrinterName = null;

            Func<int> preProcessAction = () =>
            {
                defaultPrinterName = Printer.GetCurrentPrinter();
                // Returns the entry count, which is the value the progress counter below counts up
                // to.
                return selectedStudents.Count;
            };

            var processAction = new Func<bool>(() =>
            {
                // Missing settings fall back to a placeholder year and term 1. The overwrite flag
                // is true when the dialog's year or term differs from the current ones, and it is
                // passed on to Preview.GetTargetPath.
                var schoolYear = (string)Setting.Get("SchoolYear") ?? "Unbekanntes Schuljahr";
                var term = (int?)Setting.Get("Term") ?? 1;
                var isExportOverwriteEnabled = prepressViewModel.SelectedSchoolYear != schoolYear || prepressViewModel.SelectedTerm != term;
                // Archiving is on when the app config has no value for it.
                var isArchiveEnabled = (bool?)AppConfig.GetValue("Preview.Archive.IsEnabled") ?? true;

                // The archive type uses the first number from 1 to 5 for which the template name
                // starts with "Laufbahn n". For example, a template named "Laufbahn 2 Halbjahr"
                // gives "Laufbahn 2"; other names keep plain "Laufbahn".
                string type = "Laufbahn";
                for (int i = 1; i <= 5; i++)
                {
                    if (prepressViewModel.SelectedDetailTemplate.Name.StartsWith($"Laufbahn {i}"))
                    {
                        type = type + " " + i;
                        break;
                    }
                }

                var processed = 0;
                string selectedPrinterName = null;
                var printerViewModel = new ChoosePrinterViewModel();
                var printerView = new ChoosePrinterView();

                // Direct printing ends the job with false before any document is made when no
                // printer is installed or the printer dialog is not confirmed. The current printer
                // is switched only when a different one is chosen.
                if (prepressViewModel.IsDirectPrintEnabled)
                {
                    if (!PrepressViewModel.HasPrinterInstalled())
                    {
                        return false;
                    }

                    if (Dialog.Show(printerViewModel, printerView, "Drucken", "Abbrechen", true, null) == DialogResult.Positive)
                    {
                        selectedPrinterName = printerViewModel.SelectedPrinterName;

                        if (selectedPrinterName != defaultPrinterName)
                        {
                            Printer.SetCurrentPrinter(selectedPrinterName, true);
                        }
                    }
                    else
                    {
                        return false;
                    }
                }

                foreach (var selectedStudent in selectedStudents)
                {
                    var message = prepressViewModel.IsDirectPrintEnabled ? "Das Dokument für {0}, {1} wird gedruckt..." : "Das Dokument für {0}, {1} wird erstellt...";
                    // Progress updates go through Dispatcher.Invoke because they touch the main
                    // window.
                    MainWindow.Instance.Dispatcher.Invoke(() => MainWindow.SetProgressTitle(string.Format(message, ((Student)selectedStudent.UnderlyingModel).LastName, ((Student)selectedStudent.UnderlyingModel).FirstName)));

                    // The template is loaded anew for each entry and bound to a collection holding
                    // only that entry.
                    var reference = new FileTemplate(prepressViewModel.SelectedDetailTemplate.Path);
                    reference.Load();
                    reference.DataSource = new StudentDataCollection(selectedStudent);
                    
                    // The detail-band label with this name, if the template has one, takes its
                    // alignment from the MemoTextAlignment setting. A missing value or Left (0)
                    // gives top-left alignment; every other TextAlignment value gives
                    // top-justified.
                    var lblComment = ((XtraReport)reference.UnderlyingReport).Bands[BandKind.Detail].Controls.OfType<XRLabel>().FirstOrDefault(l => l.Name == "TTGx01");

                    if (lblComment != null)
                    {
                        var textAlignment = ((System.Windows.TextAlignment?)Setting.Get("MemoTextAlignment")).GetValueOrDefault();
                        lblComment.TextAlignment = textAlignment == 0 ? DevExpress.XtraPrinting.TextAlignment.TopLeft : DevExpress.XtraPrinting.TextAlignment.TopJustify;
                    }

                    // Pages are rendered here; the merge branch below reuses them.
                    var pages = reference.GetPages();

                    // With archiving on, each entry is exported twice, to PDF and to RTF, under
                    // paths built from the year, term, class, name and type.
                    if (isArchiveEnabled)
                    {
                        var student = (Student)selectedStudent.UnderlyingModel;
                        var targetPath = Preview.GetTargetPath(ExportFormat.Pdf, schoolYear, term, student.ClassName, student.LastName, student.FirstName, type, isExportOverwriteEnabled);

                        Preview.CreateArchiveDocument(reference.UnderlyingReport, targetPath);

                        targetPath = Preview.GetTargetPath(ExportFormat.Rtf, schoolYear, term, student.ClassName, student.LastName, student.FirstName, type, isExportOverwriteEnabled);

                        Preview.CreateArchiveDocument(reference.UnderlyingReport, targetPath);
                    }

                    if (prepressViewModel.IsDirectPrintEnabled)
                    {
                        // For an unregistered module, the watermark is set on this report and its
                        // pages are generated again so the printout carries it.
                        if (!isRegistred)
                        {
                            reference.UnderlyingReport.PrintingSystem.Watermark.Text = Strings.DemoText;
                            reference.UnderlyingReport.PrintingSystem.Watermark.TextDirection = DevExpress.XtraPrinting.Drawing.DirectionMode.ForwardDiagonal;
                            reference.UnderlyingReport.PrintingSystem.Watermark.PageRange = "";
                            reference.UnderlyingReport.PrintingSystem.Watermark.ForeColor = System.Drawing.Color.Red;
                            reference.UnderlyingReport.PrintingSystem.Watermark.TextTransparency = 0;
                            reference.UnderlyingReport.PrintingSystem.Watermark.ShowBehind = false;
                            reference.GetPages();
                        }

                        reference.UnderlyingReport.PrinterName = selectedPrinterName;
                        reference.UnderlyingReport.Print();
                    }
                    else
                    {
                        // In preview mode the watermark is copied from each report in turn, so the
                        // merged report ends up with the last entry's watermark. Pages are
                        // appended in entry order.
                        mergedReport.PrintingSystem.Watermark.CopyFrom(reference.UnderlyingReport.Watermark);
                        mergedReport.Pages.AddRange(pages);
                    }

                    processed++;
                    // A copy of the counter is captured for the UI call; the values run from 1 to
                    // the entry count.
                    var currentValue = processed;
                    MainWindow.Instance.Dispatcher.Invoke(() => MainWindow.SetProgressValue(currentValue));
                }

                // Page numbers are not continued across the merged documents.
                mergedReport.PrintingSystem.ContinuousPageNumbering = false;

                // For unregistered preview output, the demo watermark set here replaces the one
                // copied in the loop. Direct printing already handled the watermark per document.
                if (!isRegistred && !prepressViewModel.IsDirectPrintEnabled)
                {
                    mergedReport.PrintingSystem.Watermark.Text = Strings.DemoText;
                    mergedReport.PrintingSystem.Watermark.TextDirection = DevExpress.XtraPrinting.Drawing.DirectionMode.ForwardDiagonal;
                    mergedReport.PrintingSystem.Watermark.PageRange = "";
                    mergedReport.PrintingSystem.Watermark.ForeColor = System.Drawing.Color.Red;
                    mergedReport.PrintingSystem.Watermark.TextTransparency = 0;
                    mergedReport.PrintingSystem.Watermark.ShowBehind = false;
                }

                // The merged preview is shown only when not printing directly, even if no entries
                // were added.
                if (!prepressViewModel.IsDirectPrintEnabled)
                {
                    PrintPreviewWindow.ShowPreview(mergedReport, null);
                }

                return true;
            });
            // Compares the current printer with the one remembered in preProcessAction and
            // switches back when they differ.
            var postProcessAction = new Action<bool>(result =>
            {
                var newPrinterName = Printer.GetCurrentPrinter();

                if (defaultPrinterName != newPrinterName)
                {
                    Printer.SetCurrentPrinter(defaultPrinterName, true);
                }
            });
            var job = new PrimaryJob<bool>(processAction, preProcessAction, postProcessAction);

            job.Execute(prepressViewModel.IsDirectPrintEnabled ? "Der Druck läuft..." : "Die Druckvorschau wird erstellt...");
        }

        /// <summary>
        /// Both manager dialogs reuse the list view models built in the constructor, so edits stay
        /// in those instances across openings.
        /// </summary>
        private void ShowSchoolManager(object parameter)
        {
            var view = new CustomListView();
            var childWindow = new ChildWindow(SchoolNamesViewModel, view, Strings.Close, null, null);

            childWindow.ShowModal();
        }

        private void ShowSchoolTypeManager(object parameter)
        {
            var view = new CustomListView();
            var childWindow = new ChildWindow(SchoolTypesViewModel, view, Strings.Close, null, null);

            childWindow.ShowModal();
        }

        /// <summary>
        /// The null-conditional call does nothing when there are no subscribers.
        /// </summary>
        private void RaiseLimitsChanged()
        {
            LimitsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Opens the archive for this type and the current class, which may be the all-classes
        /// wildcard.
        /// </summary>
        private void OpenArchive(object parameter)
        {
            const string type = "Laufbahn";

            Archive.Open(type, CurrentSchoolClass);
        }

        /// <summary>
        /// After confirmation, copies each row's Tendency into Trend when the term is 1, or into
        /// Recommendation otherwise, including when Term is missing. Each row is saved at once.
        /// Rows whose Tendency equals the empty string are skipped.
        /// </summary>
        private void SetTrend(object parameter)
        {
            var term = (int?)Setting.Get("Term");
            var text = term == 1 ? "Trend" : "Empfehlung";

            if (!Dialog.ShowQuestion($"Möchten Sie die Tendenz für alle Schüler der aktuellen Klasse als {text} übernehmen?", null, "Übernehmen", "Nicht übernehmen", false))
            {
                return;
            }

            // The wait dialog is disposed when the loop ends or throws.
            using (new WaitDialog("Tendenz wird übernommen...", null, true))
            {
                foreach (var student in Students)
                {
                    if (student.Tendency == string.Empty) continue;
                    if (term == 1)
                    {
                        student.Trend = student.Tendency;
                    }
                    else
                    {
                        student.Recommendation = student.Tendency;
                    }
                    student.Save();
                }
            }
        }

        /// <summary>
        /// Counts rows per school type, matching either the short or the long name. Term 1 counts
        /// Trend; any other term counts Recommendation.
        /// </summary>
        private void UpdateSummaryText()
        {
            var term = (int?)Setting.Get("Term");
            var names = new[]
            {
                new [] { "HS", "Hauptschule" },
                new [] { "RS", "Realschule" },
                new [] { "GY", "Gymnasium" },
                new [] { "OS", "Oberschule" },
                new [] { "IGS", "Integrierte Gesamtschule" },
                new [] { "KGS", "Kooperative Gesamtschule" }
            };
            var stringBuilder = new System.Text.StringBuilder();
            var results = new Dictionary<string, int>();

            foreach (var names2 in names)
            {
                var shortName = names2[0];
                var longName = names2[1];
                var count = term == 1 ? Students.Count(s => s.Trend == shortName || s.Trend == longName) : Students.Count(s => s.Recommendation == shortName || s.Recommendation == longName);

                results.Add(shortName, count);
            }

            // When some rows match none of the six types, zero counts are listed too; otherwise
            // types with no rows are left out. For example, ten rows with three RS and four GY
            // give 7 < 10, so all six pairs appear, HS = 0 among them. With all ten assigned, only
            // the types present appear.
            var showUnassigned = results.Sum(e => e.Value) < Students.Count;

            foreach (var result in results)
            {
                if (result.Value <= 0 && !showUnassigned) continue;
                // Pairs are separated by eight spaces.
                if (stringBuilder.Length > 0) stringBuilder.Append("        ");
                stringBuilder.Append(result.Key);
                stringBuilder.Append(" = ");
                stringBuilder.Append(result.Value);
            }

            SummaryText = stringBuilder.ToString();
        }

        /// <summary>
        /// Backing field of SchoolClasses; its setter adds the wildcard to each collection
        /// assigned.
        /// </summary>
        private ObservableCollection<SchoolClass> schoolClasses;

        #endregion
    }
}
