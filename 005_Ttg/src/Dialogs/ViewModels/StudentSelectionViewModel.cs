/*
 * Lets the user pick students of one active school class through selectable wrappers. The class
 * list is built once from classes not marked inactive. Choosing a class fills the student list
 * with that class's students, sorted and wrapped as unselected, and the change is surrounded by
 * before and after events. Select-all and select-none commands set the selection flag of every
 * listed student.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Extensions;
using Jalbebex.Ttg.Framework;

namespace Jalbebex.Ttg.Dialogs.ViewModels
{
    public sealed class StudentSelectionViewModel : ViewModelBase
    {
        /// <summary>
        /// Private writable list behind the read-only Students view. Only this class changes its
        /// contents.
        /// </summary>
        private readonly ObservableCollection<SelectableObject<Student>> students;

        private SchoolClass selectedSchoolClass;

        public event EventHandler BeforeSchoolClassChanged;
        public event EventHandler AfterSchoolClassChanged;
        
        public StudentSelectionViewModel()
        {
            SchoolClasses = SchoolClass.Repository.Where(c => !c.IsInactive).Sort().ToList().AsReadOnly();
            students = new ObservableCollection<SelectableObject<Student>>();
            Students = new ReadOnlyObservableCollection<SelectableObject<Student>>(students);
            // Assigned last because the setter fills students, which must already exist. It
            // prefers the active class, then the first listed class, and is null when the list is
            // empty.
            SelectedSchoolClass = Active.SchoolClass ?? SchoolClasses.FirstOrDefault();
        }

        public ReadOnlyCollection<SchoolClass> SchoolClasses { get; private set; }
        
        public ReadOnlyObservableCollection<SelectableObject<Student>> Students { get; private set; }
        
        public SchoolClass SelectedSchoolClass
        {
            get => selectedSchoolClass;
            set
            {
                if (selectedSchoolClass != value)
                {
                    // Raised before the field changes, so handlers still read the old class
                    // through SelectedSchoolClass.
                    RaiseBeforeSchoolClassChanged();
                    selectedSchoolClass = value;
                    // When the value is null, the student list is left as it was.
                    if (selectedSchoolClass != null)
                    {
                        // Every wrapper starts unselected, so selections made for the previous
                        // class are not carried over.
                        students.Fill(Student.Repository
                                             .Where(s => selectedSchoolClass == s.SchoolClass)
                                             .Sort()
                                             .Select(s => new SelectableObject<Student>(s, false)));
                    }
                    RaisePropertyChanged(nameof(SelectedSchoolClass));
                    RaiseAfterSchoolClassChanged();
                }
            }
        }

        private ICommand selectAllCommand;
        /// <summary>
        /// Created on first access and cached, so bindings always get the same command instance.
        /// </summary>
        public ICommand SelectAllCommand => selectAllCommand ?? (selectAllCommand = new RelayCommand(SelectAll));
        
        private ICommand selectNoneCommand;
        public ICommand SelectNoneCommand => selectNoneCommand ?? (selectNoneCommand = new RelayCommand(SelectNone));

        void SelectAll(object parameter)
        {
            foreach (SelectableObject<Student> box in Students)
                box.IsSelected = true;
        }

        void SelectNone(object parameter)
        {
            foreach (SelectableObject<Student> box in Students)
                box.IsSelected = false;
        }

        private void RaiseBeforeSchoolClassChanged()
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null delegate.
            var handler = BeforeSchoolClassChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void RaiseAfterSchoolClassChanged()
        {
            var handler = AfterSchoolClassChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
