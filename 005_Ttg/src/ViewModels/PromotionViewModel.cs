/*
 * Drives the class promotion screen: source classes that have students and were not yet promoted
 * this term are listed with their students as selectable items, and the chosen students are moved
 * into a target class. Setting SourceSchoolClass or TargetSchoolClass reloads the matching student
 * list and keeps a class from being offered as source and target at once. Manual promotion moves
 * the selected students. Automatic promotion walks the eligible classes from the highest year
 * down, builds or finds each next-year class by name, moves every student and deletes the old
 * class. The first promotion on an instance first creates an emergency backup.
 */
using Jalbebex.Rescue;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.DataAccessLayer;
using Jalbebex.Ttg.Engine.Framework;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Extensions;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.Properties;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Jalbebex.Ttg.ViewModels
{
    /// <summary>
    /// A class's Flag starts at 0, grows by one per promoted student and becomes -1 once the class
    /// is emptied.
    /// </summary>
    public sealed class PromotionViewModel : ViewModelBase
    {
        /// <summary>
        /// The selected source class; its setter also refills SourceStudents and edits
        /// TargetSchoolClasses.
        /// </summary>
        private FlagableObject<SchoolClass> sourceSchoolClass;
        private SchoolClass targetSchoolClass;
        /// <summary>
        /// Set once a backup has been made, so each instance creates at most one backup however
        /// many promotions run.
        /// </summary>
        private bool isBacked;

        private ICommand promoteCommand;
        private ICommand createNewSchoolClassCommand;
        private ICommand selectAllSourceStudentsCommand;
        private ICommand unselectAllSourceStudentsCommand;
        private ICommand autoPromoteCommand;

        public PromotionViewModel()
        {
            // Only classes that are active, not archived, have students and whose LastPromotion
            // differs from the current timestamp are offered. This is what hides a class after its
            // students went to a target, since that target's LastPromotion is set to the current
            // or next timestamp. Higher years are listed first, with names as the tie-breaker.
            this.SourceSchoolClasses = new ObservableCollection<FlagableObject<SchoolClass>>(SchoolClass.Repository
                .Where(s => !s.IsArchived && !s.IsInactive && s.StudentCount > 0 &&  s.LastPromotion != SchoolTimestamp.Current.Timestamp)
                .OrderByDescending(c => c.ClassYear)
                .ThenBy(c => c.ClassName)
                .Select(s => new FlagableObject<SchoolClass>(s, 0)));

            // Every class in the repository is offered as a target, archived ones included. The
            // SourceSchoolClass setter below removes the active source from this list.
            this.TargetSchoolClasses = new ObservableCollection<SchoolClass>(SchoolClass.Repository
                .OrderBy(c => c.ClassYear)
                .ThenBy(c => c.ClassName).ToList());

            this.SourceStudents = new ObservableCollection<SelectableObject<Student>>();
            this.TargetStudents = new ObservableCollection<Student>();

            // The active class is preselected only if it passed the source filter. Otherwise, as
            // when no class is active, the first listed source is used, or null when the list is
            // empty.
            if (Data.Active.SchoolClass != null)
            {
                // special handling for target class selected via ClassRoom
                if (this.SourceSchoolClasses.Any(s => s.Object == Data.Active.SchoolClass))
                    this.SourceSchoolClass = this.SourceSchoolClasses.First(s => s.Object == Data.Active.SchoolClass);
                else
                    this.SourceSchoolClass = this.SourceSchoolClasses.FirstOrDefault();
            }
            else
            {
                this.SourceSchoolClass = this.SourceSchoolClasses.FirstOrDefault();
            }

            this.Title = "Versetzung";
        }

        public ObservableCollection<FlagableObject<SchoolClass>> SourceSchoolClasses { get; private set; }

        public ObservableCollection<SchoolClass> TargetSchoolClasses { get; private set; }

        public ObservableCollection<SelectableObject<Student>> SourceStudents { get; private set; }

        public ObservableCollection<Student> TargetStudents { get; private set; }

        public FlagableObject<SchoolClass> SourceSchoolClass 
        {
            get { return this.sourceSchoolClass; }
            set
            {
                // The previous source is added back before the new one is removed, so only the
                // current source is ever missing from the target choices.
                if (this.sourceSchoolClass != value)
                {
                    if (this.sourceSchoolClass != null)
                        this.TargetSchoolClasses.Add(this.sourceSchoolClass.Object); // moving previous source class back to target selection

                    this.sourceSchoolClass = value;
                    this.RaisePropertyChanged(nameof(SourceSchoolClass));

                    if (this.sourceSchoolClass == null)
                        this.SourceStudents.Clear();
                    else
                    {
                        // Students of the new source are listed by display text and start out
                        // selected, so a plain promote moves the whole class.
                        this.SourceStudents.Fill(
                            Student.Repository
                            .Where(s => s.SchoolClass == this.sourceSchoolClass.Object)
                            .OrderBy(s => s.ToString())
                            .Select(s => new SelectableObject<Student>(s, true)));

                        this.TargetSchoolClasses.Remove(this.sourceSchoolClass.Object); // preventing target / source selection of same class
                    }
                }
            }
        }

        public SchoolClass TargetSchoolClass 
        {
            get { return this.targetSchoolClass; }
            set
            {
                if (this.targetSchoolClass != value)
                {
                    this.targetSchoolClass = value;
                    this.RaisePropertyChanged(nameof(TargetSchoolClass));

                    // Runs on a change to null as well, so the filter then matches students whose
                    // class is null.
                    this.TargetStudents.Fill(
                       Student.Repository
                       .Where(s => s.SchoolClass == this.targetSchoolClass)
                       .OrderBy(s => s.ToString()));
                }
            }
        }

        public ICommand PromoteCommand => this.promoteCommand
            ?? (this.promoteCommand = new RelayCommand(this.Promote, this.CanPromote));

        public ICommand AutoPromoteCommand => this.autoPromoteCommand
           ?? (this.autoPromoteCommand = new RelayCommand(this.AutoPromote, this.CanAutoPromote));

        public ICommand CreateNewSchoolClassCommand => this.createNewSchoolClassCommand
            ?? (this.createNewSchoolClassCommand = new RelayCommand(this.CreateNewSchoolClass, this.CanCreateNewSchoolClass));

        public ICommand SelectAllSourceStudentsCommand => this.selectAllSourceStudentsCommand
            ?? (this.selectAllSourceStudentsCommand = new RelayCommand(this.SelectAllSourceStudents));

        public ICommand UnselectAllSourceStudentsCommand => this.unselectAllSourceStudentsCommand
            ?? (this.unselectAllSourceStudentsCommand = new RelayCommand(this.UnselectAllSourceStudents));

        private void AutoPromote(object parameter)
        {
            // A class qualifies if its year is at least 3, or if none of its students has an
            // IntroductionYear. Its name must also begin with the year's digits, as in "7b" for
            // year 7. A class named "Klasse 7" or a year-2 class whose students carry an
            // IntroductionYear is left for manual promotion.
            var classesToPromote = SourceSchoolClasses
                .Where(c =>
                    (
                        c.Object.ClassYear >= 3 ||
                        Student.Repository.Where(s => s.SchoolClass == c.Object).All(s => String.IsNullOrWhiteSpace(s.IntroductionYear))
                    ) &&
                    (c.Object.ClassName.StartsWith(c.Object.ClassYear.ToString()) || c.Object.IsArchived)
                ).ToArray();

            // Except is evaluated lazily. It is read for the dialog text before any class is
            // removed, and again in the rename loop, which also runs before any removal.
            var excludedClasses = SourceSchoolClasses.Except(classesToPromote);
            var excludedClassString = String.Join(", ", excludedClasses);

            if (!classesToPromote.Any())
            {
                Dialog.ShowInfo(
                    "Keine der Klassen kann automatisch versetzt werden",
                    "Es können nur Klassen automatisch versetzt werden, deren Klassenbezeichnung mit einer Zahl beginnt, " +
                    "die dem Jahrgang entspricht."
                );
                return;
            }

            // With some classes excluded, the confirmation lists them by name. When every class
            // qualifies, a shorter confirmation is shown. Either way, any answer other than
            // Positive cancels before anything changes.
            if (classesToPromote.Length < this.SourceSchoolClasses.Count)
            {
                if (Dialog.ShowProtection(
                    $"{classesToPromote.Length} Klassen werden automatisch versetzt",
                    "Die Klassenbezeichnungen werden automatisch ermittelt, die Abgangsklassen bleiben dabei erhalten " +
                    "und bekommen einen speziellen Vermerk." +
                    "\n\n" +
                    "Es können nur Klassen automatisch versetzt werden, deren Klassenbezeichnung mit einer Zahl beginnt, " +
                    "die dem Jahrgang entspricht." +
                    "\n\n" +
                    "Folgende Klassen müssen manuell versetzt werden:" +
                    "\n" +
                    excludedClassString,
                    "Versetzen",
                    "Nicht versetzen") != DialogResult.Positive)
                {
                    return;
                }
            }
            else
            {
                if (Dialog.ShowProtection(
                    $"Alle Klassen werden automatisch versetzt",
                    "Die Klassenbezeichnungen werden automatisch ermittelt, die Abgangsklassen bleiben dabei erhalten " +
                    "und bekommen einen speziellen Vermerk.",
                    "Versetzen",
                    "Nicht versetzen") != DialogResult.Positive)
                {
                    return;
                }
            }

            if (!this.isBacked)
                this.CreateBackup();

            using (new WaitDialog("Die automatische Versetzung wird durchgeführt..."))
            {
                // Excluded classes are renamed and saved at once, so the marker shows which
                // classes still need manual promotion.
                foreach (var schoolClass in excludedClasses)
                {
                    schoolClass.Object.ClassName += " [bitte manuell versetzen]";
                    schoolClass.Object.Save();
                }

                // iterate over a copy, because items might be added or removed during iteration
                foreach (var schoolClass in classesToPromote.OrderByDescending(c => c.Object.ClassYear).ToList())
                {
                    // Setting the source reloads its students. SelectAllSourceStudents then marks
                    // all of them, so PromoteStudents empties the class.
                    this.SourceSchoolClass = schoolClass;
                    this.SelectAllSourceStudents(null);
                    var targetClass = CreateTargetClass(schoolClass.Object);
                    this.TargetSchoolClass = targetClass;

                    PromoteStudents();

                    // Removing is harmless when PromoteStudents has already taken the emptied
                    // class out of the list, because ObservableCollection.Remove just returns
                    // false.
                    schoolClass.Object.Delete();
                    this.SourceSchoolClasses.Remove(schoolClass);
                }
                this.SourceSchoolClass = this.SourceSchoolClasses.LastOrDefault();
                this.TargetSchoolClass = null;

                // Setting SourceSchoolClass in the loop put each promoted class back into the
                // target list. Those classes are now deleted, so they are taken out again.
                foreach (var promotedClass in classesToPromote)
                    this.TargetSchoolClasses.Remove(promotedClass.Object);

                // The view is asked to close once no source class is left to promote.
                if (this.SourceSchoolClasses.Count == 0)
                {
                    this.RaiseRequestClose(null);
                }
            }
        }

        private bool CanAutoPromote(object parameter)
        {
            return this.SourceSchoolClasses.Count > 0;
        }

        /// <summary>
        /// Builds the next class name from the part of the old name that is not the year. For "7b"
        /// in year 7, the "7" at index 0 is removed, leaving suffix "b", and the target is "8b" in
        /// year 8. A class in the highest year instead becomes a leavers' class, for example
        /// "Abgang &lt;school year&gt; (13a)", and keeps the top year.
        /// </summary>
        private SchoolClass CreateTargetClass(SchoolClass sourceClass)
        {
            /// create new class if neccessary
            
            var classYearString = sourceClass.ClassYear.ToString();
            var classYearIndex = sourceClass.ClassName.IndexOf(classYearString, StringComparison.Ordinal);
            var classYearLength = classYearString.Length;
            // IndexOf finds the first occurrence, so for "10a" in year 10 the suffix is "a".
            var suffix = sourceClass.ClassName.Remove(classYearIndex, classYearLength);

            // Without stored settings the year range is 0 to 13. A missing source year is treated
            // as MinClassYear before adding one.
            var minClassYear = (int?)Setting.Get("MinClassYear") ?? 0;
            var maxClassYear = (int?)Setting.Get("MaxClassYear") ?? 13;

            int targetClassYear;
            string newClassName;
            if (sourceClass.ClassYear == maxClassYear)
            {
                targetClassYear = maxClassYear;
                var term = new SchoolTimestamp(sourceClass.LastPromotion ?? (int)SchoolTimestamp.Current);
                var year = term.SchoolYear;
                // The school year comes from the source's LastPromotion, or from the current
                // timestamp when the class was never promoted.
                newClassName = "Abgang " + year + " (" + sourceClass.ClassName + ")";
            }
            else
            {
                targetClassYear = (sourceClass.ClassYear ?? minClassYear) + 1;
                newClassName = targetClassYear + suffix;
            }

            // Names are compared case-insensitively, so an existing "8B" is reused for "8b". In
            // that case teacher, name and year are not overwritten.
            var targetClass = SchoolClass.Repository.FirstOrDefault(c => String.Compare(c.ClassName, newClassName, StringComparison.OrdinalIgnoreCase) == 0);
            if (targetClass == null)
            {
                targetClass = SchoolClass.CreateNew(true);
                targetClass.Teacher = sourceClass.Teacher;
                targetClass.TeacherAbbreviation = sourceClass.TeacherAbbreviation;
                targetClass.ClassName = newClassName;
                targetClass.ClassYear = targetClassYear;
            } 

            var stateway = SchoolTimestamp.Current;
            // Outside term 1 the stamp is the current timestamp plus one. With a current value N
            // in term 2, LastPromotion becomes N+1, and an archived target is lowered to N.
            targetClass.LastPromotion = stateway.Term == 1
                ? (int)stateway
                : (int)stateway + 1;

            if (targetClass.IsArchived)
                targetClass.LastPromotion--;

            targetClass.Save();

            return targetClass;
        }

        private void Promote(object parameter)
        {
            // Selection is checked before the target, so with nothing selected the missing-target
            // message is never shown.
            if (this.SourceStudents.All(s => !s.IsSelected))
            {
                Dialog.ShowInfo(
                    "Bitte wählen Sie mindestens einen Schüler aus");
                return;
            }
            else if (this.TargetSchoolClass == null)
            {
                Dialog.ShowInfo(
                    "Sie haben noch keine Zielklasse gewählt", 
                    "Bitte wählen Sie eine vorhandene Klasse aus oder legen Sie mit Klick auf »Neue Klasse anlegen« eine neue Klasse an.");
                return;
            }

            if (!this.isBacked)
                this.CreateBackup();

            using (new WaitDialog("Die gewählten Schüler werden versetzt..."))
            {
                var state = SchoolTimestamp.Current;
                // Same LastPromotion rule as in CreateTargetClass, applied to the target the user
                // picked.
                this.TargetSchoolClass.LastPromotion = state.Term == 1 ? (int)state : (int)state + 1;

                if (this.TargetSchoolClass.IsArchived)
                    this.TargetSchoolClass.LastPromotion--;

                this.TargetSchoolClass.Save();

                PromoteStudents();
            }
        }

        /// <summary>
        /// Needs both SourceSchoolClass and TargetSchoolClass to be set. One connection is held
        /// open for all saves, and the finally block closes it even when a save throws.
        /// </summary>
        private void PromoteStudents()
        {
            try
            {
                DataAccessManager.Provider.OpenConnection();

                var workingList = new System.Collections.Generic.List<SelectableObject<Student>>();
                // Starts from the class's current Flag, so counts add up across several partial
                // promotions of the same class.
                int flag = (int)this.SourceSchoolClass.Flag;
                
                using (WaitDialog wait = new WaitDialog("Die Inhalte werden in die Historie geschrieben...", $"Klasse {this.SourceSchoolClass.Object.ClassName}", false))
                {
                    wait.MaxValue = this.SourceStudents.Count;

                    // Each student's history is copied before their class is reassigned, so the
                    // history holds the old class. Unselected students are collected to stay in
                    // the source list.
                    foreach (var sourceItem in this.SourceStudents)
                    {
                        if (sourceItem.IsSelected)
                        {
                            var student = sourceItem.Object;

                            Jalbebex.Ttg.Framework.Promotion.CopyToHistory(student, false);

                            student.SchoolClass = this.TargetSchoolClass;

                            student.Save();
                            this.TargetStudents.Add(student);

                            flag++;
                        }
                        else
                            workingList.Add(sourceItem);

                        // Advanced for every student, selected or not, so the bar reaches
                        // MaxValue, the full list count.
                        wait.Value++;
                    }
                }

                this.SourceStudents.Fill(workingList);

                if (this.SourceStudents.Any())
                {
                    // Once a class has been marked -1 as emptied, later partial counts do not
                    // overwrite that mark.
                    if ((int)this.SourceSchoolClass.Flag != -1)
                        this.SourceSchoolClass.Flag = flag;
                }
                else
                    this.SourceSchoolClass.Flag = -1;
                
                // Reloaded from the repository, so the target list also shows students already in
                // the class, sorted.
                this.TargetStudents.Fill(Student.Repository
                    .Where(s => s.SchoolClass == this.targetSchoolClass)
                    .OrderBy(s => s.ToString()));

                // An emptied class leaves the source list, and the last remaining source, or null,
                // is selected in its place. Through the setter this also puts the emptied class
                // back among the targets.
                if (!this.SourceStudents.Any())
                {
                    this.SourceSchoolClasses.Remove(this.SourceSchoolClass);
                    this.SourceSchoolClass = this.SourceSchoolClasses.LastOrDefault();
                }
            }
            finally
            {
                DataAccessManager.Provider.CloseConnection();
            }
        }

        private bool CanPromote(object parameter)
        {
            return true;
        }

        private void CreateNewSchoolClass(object parameter)
        {
            // A non-null parameter is used as the class name directly. This skips the input box
            // and silently reuses an existing class of that name. Without a parameter, the user
            // types a name, and a duplicate is rejected with a message.
            var className = (string)parameter ?? string.Empty;
            // One year above the source. A null source year stays null.
            var targetClassYear = this.SourceSchoolClass.Object.ClassYear + 1;

            var message = $"Neue Klasse anlegen (Jahrgang {targetClassYear})";

            if (parameter != null || Dialog.InputBox(message, "Klassenbezeichnung", ref className) == DialogResult.Positive)
            {
                var targetClass = SchoolClass.Repository.FirstOrDefault(c => String.Compare(c.ClassName, className, StringComparison.OrdinalIgnoreCase) == 0);
                if (targetClass != null)
                {
                    if (parameter == null)
                    {
                        Dialog.ShowInfo(
                            "Eine Klasse mit der Bezeichnung '" + className + "' existiert bereits",
                            "Bitte geben Sie eine andere Bezeichnung ein.");
                        return;
                    }
                }
                else
                {
                    // New classes are saved at once and added to the target list so that they can
                    // be selected as TargetSchoolClass.
                    targetClass = SchoolClass.CreateNew(true);
                    targetClass.ClassName = className;
                    targetClass.ClassYear = targetClassYear;
                    targetClass.Save();
                    this.TargetSchoolClasses.Add(targetClass);
                }

                this.TargetSchoolClass = targetClass;
            }
        }

        private bool CanCreateNewSchoolClass(object parameter)
        {
            // Needed because CreateNewSchoolClass reads the source's year.
            return this.SourceSchoolClass != null;
        }

        private void SelectAllSourceStudents(object parameter)
        {
            foreach (var student in this.SourceStudents)
                student.IsSelected = true;
        }
        
        private void UnselectAllSourceStudents(object parameter)
        {
            foreach (var student in this.SourceStudents)
                student.IsSelected = false;
        }

        private void CreateBackup()
        {
            // Called only before the first promotion of this instance, never again once isBacked
            // is set.
            Backup.CreateEmergencyBackup();
            this.isBacked = true;
        }
    }
}
