/*
 * PivotViewModel builds a grade history for one school class at a time: for each student and each
 * visible grade subject it creates one row per class year and term. It then raises events so the
 * view can rebind its data source or resize the grade columns. Setting CurrentSchoolClass also
 * sets the active class in Data.Active, rebuilds the rows and updates the title, while the
 * previous and next commands step through the filtered class list. Load and Save keep the chart
 * height and reload the options, and the options dialog switches cell coloring.
 * StudentSearchViewModel sets up a search over ratings of non-grade subjects for one class or for
 * all classes.
 */
using DevExpress.Xpf.Charts;
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.BusinessLogicLayer.VirtualModels;
using Jalbebex.Ttg.DataAccessLayer;
using Jalbebex.Ttg.Dialogs.ViewModels;
using Jalbebex.Ttg.Dialogs.Views;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Extensions;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.Text.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Input;
using ViewModel = Jalbebex.Ttg.Engine.UI.ViewModelBase;

namespace Jalbebex.Ttg.ViewModels
{
    [Guid("1D5B81C1-2BA9-437C-88B1-3A3E914D924C")]
    public sealed class PivotViewModel : TableWorkspaceViewModel
    {
        private OptionsViewModel<PivotViewModel> optionsViewModel;
        private ObservableCollection<SchoolClass> schoolClasses;
        private ObservableCollection<PivotRowData> rows;
        private SchoolClass currentSchoolClass;
        private ICommand gotoPreviousCommand;
        private ICommand gotoNextCommand;
        private ICommand resizeGradeColumnsCommand;
        private ICommand openOptionsCommand;
        private double chartHeight;

        public PivotViewModel()
        {
            schoolClasses = new ObservableCollection<SchoolClass>();
            rows = new ObservableCollection<PivotRowData>();

            // Read-only wrappers over the private collections: outside code sees every change made
            // to them but cannot modify them.
            SchoolClasses = new ReadOnlyObservableCollection<SchoolClass>(schoolClasses);
            Rows = new ReadOnlyObservableCollection<PivotRowData>(rows);

            HelpId = "04A";

            Title = "Historienübersicht";

            optionsViewModel = new OptionsViewModel<PivotViewModel>();
            // Registers the cell-color option with a default of true; IsCellColorsEnabled reads it
            // back.
            optionsViewModel.AddOption("IsCellColorsEnabled", "Zellen einfärben", true);
         }

        public event EventHandler RequestUpdateDataSource;
        public event EventHandler RequestResizeGradeColumns;

        public ReadOnlyObservableCollection<SchoolClass> SchoolClasses
        {
            get;
            private set;
        }

        public ReadOnlyObservableCollection<PivotRowData> Rows
        {
            get;
            private set;
        }

        public SchoolClass CurrentSchoolClass
        {
            get
            {
                return currentSchoolClass;
            }

            set
            {
                if(currentSchoolClass != value)
                {
                    currentSchoolClass = value;
                    // The choice is also written to Data.Active, and Load starts from that class
                    // the next time the view loads.
                    Data.Active.SetSchoolClass(currentSchoolClass);
                    SetupRows();

                    // A null class clears the rows but leaves the previous title in place.
                    if (currentSchoolClass != null)
                    {
                        Title = "Historienübersicht der Klasse " + CurrentSchoolClass.ClassName;
                    }

                    RaisePropertyChanged("CurrentSchoolClass");
                }
            }
        }

        public double ChartHeight
        {
            get
            {
                return chartHeight;
            }

            set
            {
                // Changes of 0.0001 or less are ignored; for example, setting 320.00005 while the
                // height is 320 raises no notification.
                if(Math.Abs(chartHeight - value) > 0.0001)
                {
                    chartHeight = value;
                    RaisePropertyChanged("ChartHeight");
                }
            }
        }

        public bool IsCellColorsEnabled
        {
            get
            {
                // Falls back to true when the option holds no bool value, matching the default
                // registered in the constructor.
                return ((bool?)optionsViewModel["IsCellColorsEnabled"]).GetValueOrDefault(true);
            }
        }

        public override bool CanClose
        {
            get
            {
                return true;
            }
        }
        
        public ICommand GotoPreviousCommand
        {
            get
            {
                // The navigation commands ignore their parameter and delegate to the methods
                // without arguments.
                return gotoPreviousCommand ?? (gotoPreviousCommand = new RelayCommand(p => GotoPrevious(), p => CanGotoPrevious(), "Vorige Klasse"));
            }
        }

        public ICommand GotoNextCommand
        {
            get
            {
                return gotoNextCommand ?? (gotoNextCommand = new RelayCommand(p => GotoNext(), p => CanGotoNext(), "Nächste Klasse"));
            }
        }

        public ICommand ResizeGradeColumnsCommand
        {
            get
            {
                return resizeGradeColumnsCommand ?? (resizeGradeColumnsCommand = new RelayCommand(ResizeGradeColumns, null, "Spaltenbreite"));
            }
        }

        public ICommand OpenOptionsCommand
        {
            get
            {
                return openOptionsCommand ?? (openOptionsCommand = new RelayCommand(OpenOptions, null, "Optionen"));
            }
        }

        protected override void Load()
        {
            // Clearing first makes the setter rebuild the rows even when the same class is
            // assigned again below, because the setter ignores a value that has not changed.
            CurrentSchoolClass = null;

            // Lists only classes whose class year has at least one visible grade subject.
            schoolClasses.Fill(SchoolClass.Repository.Sort().Where(c => Subject.Repository.Any(s => s.IsGrade == true && s.GetVisibility(c.ClassYear) == true)));
            // Prefers the active class; otherwise the first listed class, or null when no class
            // qualifies.
            CurrentSchoolClass = Data.Active.SchoolClass ?? SchoolClasses.FirstOrDefault();
            // The chart height is 320 when no value has been saved.
            ChartHeight = ((double?)LoadValue("HistoryChart.Height")).GetValueOrDefault(320.0d);

            optionsViewModel.Load();
        }

        protected override void Save()
        {
            SaveValue("HistoryChart.Height", ChartHeight);
        }

        private void OpenOptions(object parameter)
        {
            OptionsView optionsView = new OptionsView();

            // Only a positive dialog result saves the options and reloads the view.
            if (Engine.UI.Dialog.Show(optionsViewModel, optionsView, "Übernehmen", "Nicht übernehmen", true) == DialogResult.Positive)
            {
                optionsViewModel.Save(); // interne Settings

                // View neu laden
                ((IPersistent)this).Save();
                ((IPersistent)this).Load();

                // The view has just been saved and reloaded through its IPersistent interface.
                // IsCellColorsEnabled has no setter, so its change is announced here by hand.
                RaisePropertyChanged("IsCellColorsEnabled");
            }
        }

        private void ResizeGradeColumns(object parameter)
        {
            RaiseRequestResizeGradeColumns();
        }

        private void RaiseRequestResizeGradeColumns()
        {
            RequestResizeGradeColumns?.Invoke(this, EventArgs.Empty);
        }
        
        /// <summary>
        /// With no class selected the rows are only cleared, and no update request is raised.
        /// </summary>
        private void SetupRows()
        {
            if (CurrentSchoolClass == null)
            {
                rows.Clear();

                return;
            }

            var students = Student.Repository.Where(s => s.SchoolClass == CurrentSchoolClass);
            var subjects = Subject.Repository.Where(s => s.IsGrade == true && s.GetVisibility(CurrentSchoolClass.ClassYear) == true).ToArray();

            // A saved term takes precedence; without one, the term comes from
            // Promotion.GetCorrectTerm.
            int term = (int?)Setting.Get("Term") ?? Promotion.GetCorrectTerm();

            List<PivotRowData> list = new List<PivotRowData>();

            foreach (Student student in students)
            {
                foreach (Subject subject in subjects)
                {
                    // Takes the first class year from 0 to 12 that has any visible grade subject;
                    // if none qualifies, FirstOrDefault yields 0. The value does not depend on the
                    // loop variables, so every pass computes the same year.
                    var firstYear = Enumerable.Range(0, 13).FirstOrDefault(e => Subject.Repository.Any(s => s.IsGrade == true && s.GetVisibility(e) == true));
                    // A class without a class year runs up to year 13.
                    int lastYear = CurrentSchoolClass.ClassYear ?? 13;

                    for (int j = firstYear; j <= lastYear; j++)
                    {
                        PivotRowData rowData = new PivotRowData(student, subject, j, 1);
                        list.Add(rowData);

                        // Term 2 is added for every year except the class's own year while the
                        // current term is 1. For example, first year 5, last year 7 and term 1
                        // give 5/1, 5/2, 6/1, 6/2 and 7/1 for each student and subject.
                        if (j != lastYear || term != 1) // Nur eine Seite im letzten Jahr der Klasse
                        {
                            PivotRowData rowData2 = new PivotRowData(student, subject, j, 2);
                            list.Add(rowData2);
                        }
                    }
                }
            }

            // The rows are filled from the finished list, and only then is the view asked to
            // update its data source.
            rows.Fill(list);

            RaiseRequestUpdateDataSource();
        }

        private void RaiseRequestUpdateDataSource()
        {
            RequestUpdateDataSource?.Invoke(this, EventArgs.Empty);
        }

        private void GotoPrevious()
        {
            // Precondition from CanGotoPrevious: the current class sits at index 1 or later, so
            // the decremented index stays in range.
            int index = SchoolClasses.IndexOfReference(CurrentSchoolClass);
            index--;
            CurrentSchoolClass = SchoolClasses[index];
        }

        private bool CanGotoPrevious()
        {
            int index = SchoolClasses.IndexOfReference(CurrentSchoolClass);

            return index > 0;
        }

        private void GotoNext()
        {
            // Precondition from CanGotoNext: the current class comes before the last one, so the
            // incremented index stays in range.
            int index = SchoolClasses.IndexOfReference(CurrentSchoolClass);
            index++;
            CurrentSchoolClass = SchoolClasses[index];
        }

        private bool CanGotoNext()
        {
            int index = SchoolClasses.IndexOfReference(CurrentSchoolClass);

            // False for the last class; for example, with three classes only indexes 0 and 1 allow
            // moving on.
            return index < SchoolClasses.Count - 1;
        }
    }

    public class StudentSearchViewModel : Framework.SearchViewModel
    {
        /// <summary>
        /// Searches ratings of non-grade subjects, limited to students of the given class unless
        /// the all-classes wildcard is passed; the searched property is Rating.Current.
        /// </summary>
        public StudentSearchViewModel(SchoolClass schoolClass)
            : base(Rating.Repository.Where(r => r.Subject.IsGrade == false && (schoolClass == r.Student.SchoolClass || schoolClass == Wildcard.AllSchoolClasses)), new[] { nameof(Rating.Current) })
        {

        }

        public override string Description
        {
            get
            {
                // Fixed text for the search dialog, whatever class was passed in.
                return "Der Suchvorgang wird für die aktuell gewählte Klasse durchgeführt.";
            }
        }
    }
}
