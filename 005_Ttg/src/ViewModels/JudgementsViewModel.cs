/*
 * Shows the written judgements of one school class as a flat list of dynamic rows and writes
 * edited judgement text back to the stored ratings. Choosing a class makes it the globally active
 * class and rebuilds the rows. There is one row per student of that class and per non-grade
 * subject that has a rating, holding name, gender, subject title, subject position and the
 * rating's current text. A dictionary maps every row back to its rating. Leaving a row, switching
 * class or saving compares the row's text with the rating and saves only on a difference. Two
 * commands step through the class list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Input;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.BusinessLogicLayer.VirtualModels;
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Extensions;

namespace Jalbebex.Ttg.ViewModels
{
    [Guid("8B5EE4B4-DA07-4C0D-9E7C-BBE9B2FB7C89")]
    public sealed class JudgementsViewModel : TableWorkspaceViewModel
    {
        #region Collections

        /// <summary>
        /// The backing lists stay private, and the UI sees only the read-only wrappers made in the
        /// constructor.
        /// </summary>
        private readonly ObservableCollection<SchoolClass> schoolClasses;
        private readonly ObservableCollection<ExpandoObject> students;
        /// <summary>
        /// Keys are the row objects themselves. Each row is created fresh, so no key is ever added
        /// twice.
        /// </summary>
        private readonly Dictionary<ExpandoObject, Rating> ratings;

        #endregion

        #region Construction

        public JudgementsViewModel()
        {
            schoolClasses = new ObservableCollection<SchoolClass>();
            SchoolClasses = new ReadOnlyObservableCollection<SchoolClass>(schoolClasses);
            students = new ObservableCollection<ExpandoObject>();
            Students = new ReadOnlyObservableCollection<ExpandoObject>(students);
            ratings = new Dictionary<ExpandoObject, Rating>();

            Title = "Beurteilungsübersicht";
            HelpId = "058";
        }

        #endregion

        #region Data

        public ReadOnlyObservableCollection<SchoolClass> SchoolClasses { get; set; }
        public ReadOnlyObservableCollection<ExpandoObject> Students { get; set; }

        private SchoolClass currentSchoolClass;

        public SchoolClass CurrentSchoolClass
        {
            get { return currentSchoolClass; }
            set
            {
                // set the value
                if (currentSchoolClass != value)
                {
                    // LoadStudents reads the class through the property, so the field must hold
                    // the new value before the reload.
                    currentSchoolClass = value;
                    // update the global data
                    Data.Active.SetSchoolClass(currentSchoolClass);
                    // reload the students
                    LoadStudents();
                    // notify UI
                    RaisePropertyChanged("CurrentSchoolClass");
                }
            }
        }

        private ExpandoObject currentStudent;

        public ExpandoObject CurrentStudent
        {
            get { return currentStudent; }
            set
            {
                // set the value
                if (currentStudent != value)
                {
                    // save the changes to the current student
                    SaveCurrentChanges();

                    // The row being left has already been saved above, before the field moves to
                    // the new row.
                    currentStudent = value;
                    // notify UI
                    RaisePropertyChanged("CurrentStudent");
                }
            }
        }

        #endregion

        #region UI

        public ICommand GotoPreviousCommand
        {
            get { return CreateOrGetCommand(GotoPrevious, CanGotoPrevious, "GotoPreviousCommand"); }
        }

        public ICommand GotoNextCommand
        {
            get { return CreateOrGetCommand(GotoNext, CanGotoNext, "GotoNextCommand"); }
        }

        #endregion

        #region Save & Load

        protected override void Load()
        {
            // fill the data collections
            schoolClasses.Fill(SchoolClass.Repository.OrderBy(c => c.ClassYear).ThenBy(c => c.ClassName));
            // reset the current school class
            currentStudent = null;
            // The student field was cleared first, so these class changes do not write back the
            // row that was current before reloading. Setting null and then the target makes the
            // setter see a change even when the same class is chosen again, so the rows are always
            // rebuilt.
            CurrentSchoolClass = null;
            // The globally active class wins. Otherwise the first class in year-then-name order is
            // used, or none when the list is empty.
            CurrentSchoolClass = Data.Active.SchoolClass ?? SchoolClasses.FirstOrDefault();
        }

        protected override void Save()
        {
            SaveCurrentChanges();
        }

        #endregion

        #region Event Handling

        private void LoadStudents()
        {
            // save and reset the current student
            SaveCurrentChanges();
            // The field is cleared directly so that the assignment at the end does not save the
            // previous class's row a second time.
            currentStudent = null;

            var studentData =
                from student in Student.Repository
                where student.SchoolClass != null && student.SchoolClass.Equals(CurrentSchoolClass)
                select new StudentData(student, null, null, null, false, null, false);
            // Only subjects whose IsGrade flag is false count as judgements, and the array is
            // reused for every student.
            var judgements =
                Subject.Repository.Where(s => s.IsGrade == false).ToArray();
            var expandoObjects = new List<ExpandoObject>();
            foreach (StudentData student in studentData)
            {
                // Each student's ratings are read once into an array and then searched once per
                // subject.
                var allRatings = Rating.Repository.Where(r => r.Student.Id.Equals(student["Id"])).ToArray();
                foreach (Subject judgement in judgements)
                {
                    var item = new ExpandoObject();
                    IDictionary<string, object> values = item;
                    values["Schülername"] = student["StudentName"];
                    values["Geschlecht"] = student["Gender"];
                    values["Fach"] = judgement.Title;
                    values["Position"] = judgement.Position;

                    // A subject without a rating for this student produces no row. For example, a
                    // student rated in one of three judgement subjects gets a single row.
                    var rating = allRatings.FirstOrDefault(r => r.Subject == judgement);
                    if (rating != null)
                    {
                        values["Beurteilung"] = rating.Current;

                        ratings.Add(item, rating);
                        expandoObjects.Add(item);
                    }
                }
            }
            // update the UI
            students.Fill(expandoObjects);
            CurrentStudent = students.FirstOrDefault();
        }

        private void SaveCurrentChanges()
        {
            if (CurrentStudent != null)
            {
                IDictionary<string, object> values = CurrentStudent;
                // The lookup always finds an entry, since LoadStudents creates every row together
                // with its rating.
                Rating rating = ratings[CurrentStudent];

                // save the current edited student
                object value = values["Beurteilung"];
                // Whatever value the row holds is turned into text, and null stays null.
                string judgement = value != null ? value.ToString() : null;
                // update on change
                if (!string.Equals(judgement, rating.Current))
                {
                    // The ordinal comparison treats null and null as equal. Any other difference,
                    // including letter case, triggers a write.
                    rating.Current = judgement;
                    rating.Save();
                }
            }
        }

        #endregion

        #region UI Logic

        private void GotoPrevious(object parameter)
        {
            int index = SchoolClasses.IndexOfReference(CurrentSchoolClass);
            index--;
            // CanGotoPrevious enables this only above index zero, so the decrement stays in range.
            CurrentSchoolClass = SchoolClasses[index];
        }

        private bool CanGotoPrevious(object parameter)
        {
            int index = SchoolClasses.IndexOfReference(CurrentSchoolClass);
            return index > 0;
        }

        private void GotoNext(object parameter)
        {
            int index = SchoolClasses.IndexOfReference(CurrentSchoolClass);
            index++;
            // CanGotoNext enables this only below the last index, so the increment stays in range.
            CurrentSchoolClass = SchoolClasses[index];
        }

        private bool CanGotoNext(object parameter)
        {
            int index = SchoolClasses.IndexOfReference(CurrentSchoolClass);
            return index < SchoolClasses.Count - 1;
        }

        #endregion
    }
}
