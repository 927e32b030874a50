/*
 * Shows a transition report for one student at a time of the chosen school class, reusing a single
 * TransitionReport that is reloaded and rendered again whenever the current student changes.
 * Selecting a class refills the sorted student list and picks the active student if it belongs
 * there, otherwise the first one. Switching students first saves the report for the outgoing
 * student. Previous and next commands step through the list, and the class preview renders a
 * separate report per student and joins their pages into one document.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using DevExpress.XtraReports.UI;
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Engine.UI.ViewModels;
using Jalbebex.Ttg.Extensions;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.Engine.Core;

namespace Jalbebex.Ttg.ViewModels
{
    public sealed class TransitionViewModel : WorkspaceViewModel, IPersistent
    {
        private ObservableCollection<SchoolClass> schoolClasses;
        private ObservableCollection<Student> students;

        private SchoolClass currentSchoolClass;
        private Student currentStudent;

        public TransitionViewModel()
        {
            schoolClasses = new ObservableCollection<SchoolClass>();
            students = new ObservableCollection<Student>();
            SchoolClasses = new ReadOnlyObservableCollection<SchoolClass>(schoolClasses);
            Students = new ReadOnlyObservableCollection<Student>(students);

            Title = "Übergangsbogen";
            Report = new TransitionReport();
        }

        public ReadOnlyObservableCollection<SchoolClass> SchoolClasses { get; private set; }

        public ReadOnlyObservableCollection<Student> Students { get; private set; }

        public SchoolClass CurrentSchoolClass
        {
            get
            {
                return currentSchoolClass;
            }
            set
            {
                if (!ReferenceEquals(currentSchoolClass, value))
                {
                    currentSchoolClass = value;
                    Data.Active.SetSchoolClass(currentSchoolClass);

                    if (currentSchoolClass != null)
                    {
                        // The list is refilled before choosing, because the fallback reads
                        // Students, the view over this list; a class without students leaves
                        // CurrentStudent null.
                        students.Fill(Student.Repository.Where(s => ReferenceEquals(s.SchoolClass, currentSchoolClass)).Sort());

                        Student activeStudent = Data.Active.Student;
                        if (activeStudent != null && ReferenceEquals(activeStudent.SchoolClass, currentSchoolClass))
                        {
                            CurrentStudent = activeStudent;
                        }
                        else
                        {
                            CurrentStudent = Students.FirstOrDefault();
                        }
                    }
                    else
                    {
                        students.Clear();
                        CurrentStudent = null;
                    }

                    RaisePropertyChanged("CurrentSchoolClass");
                }
            }
        }

        public Student CurrentStudent
        {
            get
            {
                return currentStudent;
            }
            set
            {
                if (!ReferenceEquals(currentStudent, value))
                {
                    // SaveStudent here always returns true, so the switch is never refused; the
                    // outgoing student's report is saved before the shared report is loaded for
                    // the new one.
                    if (!SaveStudent())
                    {
                        return;
                    }
                    currentStudent = value;
                    LoadStudent();
                    Data.Active.SetStudent(currentStudent);
                    RaisePropertyChanged("CurrentStudent");
                }
            }
        }

        public TransitionReport Report { get; private set; }

        public XtraReport XReport
        {
            get
            {
                return Report.UnderlyingReport;
            }
        }

        public override bool CanClose
        {
            get
            {
                return true;
            }
        }

        private ICommand gotoPreviousStudentCommand;
        public ICommand GotoPreviousStudentCommand
        {
            get { return gotoPreviousStudentCommand ?? (gotoPreviousStudentCommand = new RelayCommand(GotoPreviousStudent, CanGotoPreviousStudent)); }
        }

        private ICommand gotoNextStudentCommand;
        public ICommand GotoNextStudentCommand
        {
            get { return gotoNextStudentCommand ?? (gotoNextStudentCommand = new RelayCommand(GotoNextStudent, CanGotoNextStudent)); }
        }

        private ICommand showPrintPreviewCommand;
        public ICommand ShowPrintPreviewCommand
        {
            get { return showPrintPreviewCommand ?? (showPrintPreviewCommand = new RelayCommand(ShowPrintPreview, null, "Druckvorschau Schüler")); }
        }

        private void ShowPrintPreview(object parameter)
        {
            if (XReport != null && CurrentStudent != null)
            {
                // The title holds the school year with slashes turned into underscores, the
                // student's text form and the class name; nothing is shown without a report or a
                // student.
                string title = string.Format("Übergangsbogen {0} für {1} ({2})", SchoolTimestamp.Current.SchoolYear.Replace("/", "_"), CurrentStudent, CurrentStudent.ClassName);
                PrintPreviewWindow.ShowPreview(XReport, title);
            }
        }

        private void ShowClassPrintPreview(object parameter)
        {
            XtraReport report = null;
            using (new WaitDialog("Die Druckvorschau wird erstellt..."))
            {
                foreach (Student student in Students)
                {
                    // A fresh TransitionReport is built per student so the shared Report stays on
                    // the current student; the first rendered report becomes the base and each
                    // later one's pages are appended to it.
                    TransitionReport srcReport = new TransitionReport();
                    srcReport.Load(student);
                    srcReport.UnderlyingReport.CreateDocument();
                    if (report == null)
                    {
                        report = srcReport.UnderlyingReport;
                    }
                    else
                    {
                        report.ModifyDocument(p => p.AddPages(srcReport.UnderlyingReport.Pages));
                    }
                }
            }
            // An empty student list leaves report null and no preview opens.
            if (report != null)
            {
                string title = "Übergangsbogen " + SchoolTimestamp.Current.SchoolYear.Replace("/", "_") + " für Klasse " + CurrentStudent.ClassName;
                PrintPreviewWindow.ShowPreview(report, title);
            }
        }

        private ICommand showClassPrintPreviewCommand;
        public ICommand ShowClassPrintPreviewCommand
        {
            get { return showClassPrintPreviewCommand ?? (showClassPrintPreviewCommand = new RelayCommand(ShowClassPrintPreview, null, "Druckvorschau Klasse")); }
        }

        public bool Load()
        {
            // Clearing the field first makes the setter calls below skip saving and loading and
            // only reset the class and the student list.
            currentStudent = null;
            CurrentSchoolClass = null;
            CurrentStudent = null;

            // The class collections are replaced by new instances rather than refilled, so a
            // SchoolClasses change is raised for the view to bind the new view; Students keeps its
            // instance.
            schoolClasses.Clear();
            schoolClasses = null;
            SchoolClasses = null;

            schoolClasses = new ObservableCollection<SchoolClass>(SchoolClass.Repository.Sort());
            SchoolClasses = new ReadOnlyObservableCollection<SchoolClass>(schoolClasses);
            RaisePropertyChanged("SchoolClasses");

            // The active class is preferred, else the first class in sorted order; assigning it
            // through the setter fills the students and picks a student.
            CurrentSchoolClass = Data.Active.SchoolClass ?? schoolClasses.FirstOrDefault();
            
            return true;
        }

        public bool Save()
        {
            return SaveStudent();
        }

        private void LoadStudent()
        {
            // The report is loaded and its document created only when a student is selected; the
            // XReport change is raised in every case.
            if (CurrentStudent != null)
            {
                Report.Load(CurrentStudent);
                XReport.CreateDocument();
            }
            RaisePropertyChanged("XReport");
        }

        private bool SaveStudent()
        {
            // Saves the shared report whenever a student is selected; both branches return true,
            // so callers never see a failure from here.
            if (CurrentStudent != null)
            {
                Report.Save();
                return true;
            }
            return true;
        }

        private void GotoPreviousStudent(object parameter)
        {
            // Reached only when CanGotoPreviousStudent allowed it, so index - 1 is at least 0.
            int index = Students.IndexOfReference(CurrentStudent);
            index--;
            CurrentStudent = Students[index];
        }

        private bool CanGotoPreviousStudent(object parameter)
        {
            return Students.IndexOfReference(CurrentStudent) > 0;
        }

        private void GotoNextStudent(object parameter)
        {
            int index = Students.IndexOfReference(CurrentStudent);
            index++;
            CurrentStudent = Students[index];
        }

        private bool CanGotoNextStudent(object parameter)
        {
            // With two students only index 0 allows moving on, since 1 < 2 - 1 fails.
            int index = Students.IndexOfReference(CurrentStudent);
            return index >= 0 && index < Students.Count - 1;
        }
    }
}
