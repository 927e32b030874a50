/*
 * Backs a dialog where the user picks students grouped by school class. The constructor builds one
 * flagged entry per distinct class plus a leading wildcard entry, keeps each class's students as
 * selectable wrappers, and hooks each wrapper so its class flag tracks how many are selected.
 * Setting CurrentSchoolClass refills the visible Students list from those same wrappers, so
 * selections persist when switching classes. GetSelectedStudents and CanProceed look across every
 * class, not just the visible one.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.Framework;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Extensions;
using Jalbebex.Ttg.Framework;
using System.Linq;

namespace Jalbebex.Ttg.Dialogs.ViewModels
{
    public sealed class MultiStudentSelectionViewModel : ViewModelBase, IProceedControl
    {
        public MultiStudentSelectionViewModel(Student[] availableStudents)
        {
            // Distinct relies on SchoolClass equality; the wildcard is inserted afterwards at
            // index 0, so it heads the list whatever the sort order.
            List<SchoolClass> schoolClasses = availableStudents.Select(s => s.SchoolClass).Distinct().Sort().ToList();
            schoolClasses.Insert(0, Wildcard.AllSchoolClasses);

            // Every class entry, the wildcard included, starts with flag 0.
            SchoolClasses = new ReadOnlyCollection<FlagableObject<SchoolClass>>(schoolClasses.Select(c => new FlagableObject<SchoolClass>(c, 0)).ToArray());

            allStudents = new Dictionary<FlagableObject<SchoolClass>, IList<SelectableObject<Student>>>();
            students = new ObservableCollection<SelectableObject<Student>>();
            Students = new ReadOnlyObservableCollection<SelectableObject<Student>>(students);

            foreach (var sc in SchoolClasses)
            {
                // The wildcard gets no student list of its own, so it is absent from allStudents
                // and never receives a flag handler.
                if (!sc.Object.Equals(Wildcard.AllSchoolClasses))
                {
                    var l = availableStudents.Where(s => s.SchoolClass.Equals(sc.Object)).Select(s => new SelectableObject<Student>(s, false)).ToList();
                    allStudents.Add(sc, l);
                    sc.Object.RecountStudents(l.Select(f => f.Object));
                }
            }

            foreach (FlagableObject<SchoolClass> sc in allStudents.Keys)
            {
                foreach (var student in allStudents[sc])
                {
                    // Each handler captures its own class entry sc, because a foreach variable is
                    // fresh per iteration, so a selection change recounts only that class.
                    student.PropertyChanged +=
                        (s, a) =>
                        {
                            if (a.PropertyName == "IsSelected")
                            {
                                var scount = allStudents[sc].Count(c => c.IsSelected);
                                // Flag is -1 when every student of the class is selected,
                                // otherwise the selected count: with StudentCount 3, two selected
                                // gives 2, three give -1 and none gives 0.
                                sc.Flag = scount == sc.Object.StudentCount ? -1 : scount;
                            }
                        };
                }
            }

            Title = "Auswahl der Schüler";
            IsUpdateDataEnabled = true;
        }

        private readonly IDictionary<FlagableObject<SchoolClass>, IList<SelectableObject<Student>>> allStudents;
        private readonly ObservableCollection<SelectableObject<Student>> students;
        private FlagableObject<SchoolClass> currentSchoolClass;
        private bool isUpdateDataEnabled;

        public ReadOnlyCollection<FlagableObject<SchoolClass>> SchoolClasses { get; private set; }
        public ReadOnlyObservableCollection<SelectableObject<Student>> Students { get; private set; }

        public FlagableObject<SchoolClass> CurrentSchoolClass 
        { 
            get
            {
                return this.currentSchoolClass;
            }
            set
            {
                if (this.currentSchoolClass != value)
                {
                    this.currentSchoolClass = value;
                    // The wildcard shows every class's students merged. Either way the list is
                    // ordered by the student's ToString text and reuses the shared wrappers, so
                    // existing selections show up.
                    this.students.Fill((this.currentSchoolClass.Object.Equals(Wildcard.AllSchoolClasses) ? this.allStudents.SelectMany(a => a.Value).OrderBy(s => s.Object.ToString()) : this.allStudents[this.currentSchoolClass].OrderBy(s => s.Object.ToString())).ToArray());
                    this.RaisePropertyChanged("CurrentSchoolClass");
                }
            }
        }

        public bool IsUpdateDataEnabled 
        { 
            get
            {
                return this.isUpdateDataEnabled;
            }
            set
            {
                if (this.isUpdateDataEnabled != value)
                {
                    this.isUpdateDataEnabled = value;
                    this.RaisePropertyChanged("IsUpdateDataEnabled");
                }
            }
        }

        public ICommand SelectAllCommand
        {
            get { return CreateOrGetCommand(SelectAll, CanSelectAll, "SelectAllCommand"); }
        }

        public ICommand UnselectAllCommand
        {
            get { return CreateOrGetCommand(UnselectAll, CanUnselectAll, "UnselectAllCommand"); }
        }

        /// <summary>
        /// Only the currently visible students change; students of classes not shown keep their
        /// selection.
        /// </summary>
        private void SelectAll(object parameter)
        {
            foreach (var internalStudent in Students)
            {
                internalStudent.IsSelected = true;
            }
        }

        /// <summary>
        /// Enabled while any visible student is unselected; with an empty list it returns false.
        /// </summary>
        private bool CanSelectAll(object parameter)
        {
            return Students.Any(s => !s.IsSelected);
        }

        private void UnselectAll(object parameter)
        {
            foreach (var internalStudent in Students)
            {
                internalStudent.IsSelected = false;
            }
        }

        private bool CanUnselectAll(object parameter)
        {
            return Students.Any(s => s.IsSelected);
        }

        /// <summary>
        /// Reads allStudents rather than Students so that selections made under other classes are
        /// included; the order is whatever the dictionary enumerates, not the displayed sort.
        /// </summary>
        public Student[] GetSelectedStudents()
        {
            return allStudents.SelectMany(a => a.Value).Where(s => s.IsSelected).Select(s => s.Object).ToArray();
        }

        public bool CanProceed
        {
            get { return this.allStudents.SelectMany(a => a.Value).Any(s => s.IsSelected); }
        }

        /// <summary>
        /// Always returns true; the chosen students are exposed through GetSelectedStudents.
        /// </summary>
        public bool Proceed()
        {
            return true;
        }
    }
}
