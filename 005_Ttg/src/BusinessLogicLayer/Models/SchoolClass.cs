/*
 * Represents a school class as a persisted business object with validation, change notification
 * and a student count that updates itself. A static private repository receives loaded and saved
 * instances, and other code sees it only through the read-only Repository wrapper. Each instance
 * subscribes to the student repository and recounts its students when students are added, removed
 * or reset. Save and Delete open a provider connection only when none is open, and close only what
 * they opened. Equality accepts either a matching Id or a matching year and name, so the hash code
 * is constant.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalbebex.Ttg.Engine.BusinessLogicLayer;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.DataAccessLayer;
using Jalbebex.Ttg.Engine.Diagnostics;

namespace Jalbebex.Ttg.BusinessLogicLayer.Models
{
    [BusinessObject("SchoolClasses")]
    public class SchoolClass : BusinessObject, IEquatable<SchoolClass>
    {
        /// <summary>
        /// The writable store: only Load and Save add to it, and only Delete removes from it.
        /// </summary>
        private static readonly Repository<SchoolClass> repository;

        static SchoolClass()
        {
            repository = new Repository<SchoolClass>();
            // The public wrapper shares this store, so additions and removals here show through
            // Repository.
            Repository = new ReadOnlyRepository<SchoolClass>(repository);
        }

        public SchoolClass()
        {
            // The initial count is taken at construction; later changes arrive through the
            // subscription below.
            StudentCount = Student.Repository.Count(s => s.SchoolClass == this);

            // Each instance adds its own handler, so the handler keeps this instance reachable for
            // as long as the student repository lives.
            Student.Repository.CollectionChanged += (sender, e) =>
            {
                // An Add recounts only if at least one added student belongs to this class.
                // Replace and Move actions never trigger a recount.
                if (e.Action            == System.Collections.Specialized.NotifyCollectionChangedAction.Add &&
                    e.NewItems.Cast<Student>().Any(s => s.SchoolClass == this))
                {
                    StudentCount = Student.Repository.Count(s => s.SchoolClass == this);
                }

                if (e.Action            == System.Collections.Specialized.NotifyCollectionChangedAction.Remove &&
                    e.OldItems.Cast<Student>().Any(s => s.SchoolClass == this))
                {
                    StudentCount = Student.Repository.Count(s => s.SchoolClass == this);
                }

                // A Reset carries no item lists, so the count is always rebuilt.
                if (e.Action            == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
                {
                    StudentCount = Student.Repository.Count(s => s.SchoolClass == this);
                }
            };
        }

        #region Properties

        [NotNull]
        public static ReadOnlyRepository<SchoolClass> Repository { get; private set; }

        private string className;
        [Persistent]
        [Alias("Klassenbezeichnung")]
        public string ClassName
        {
            get { return className; }
            set
            {
                // Raises Description and Error too, because Description falls back to ClassName
                // and validation checks it.
                if (className != value)
                {
                    className = value;
                    OnPropertyChanged("ClassName");
                    OnPropertyChanged("Description");
                    OnPropertyChanged("Error");
                }
            }
        }

        private int? classYear;
        [Persistent]
        [Alias("Jahrgang")]
        public int? ClassYear
        {
            get { return classYear; }
            set
            {
                // Changing the year also changes the derived NextClassYear, so listeners are told
                // about it as well.
                if (classYear != value)
                {
                    classYear = value;
                    OnPropertyChanged("ClassYear");
                    OnPropertyChanged("NextClassYear");
                    OnPropertyChanged("Error");
                }
            }
        }

        private int? lastPromotion;
        [Persistent]
        public int? LastPromotion
        {
            // Null and 0 both mean "not set": a stored 0 reads back as the current school
            // timestamp. The setter still compares against the raw field.
            get { return lastPromotion != null && lastPromotion != 0
                            ? lastPromotion
                            : SchoolTimestamp.Current.Timestamp;
                }
            set
            {
                if (lastPromotion != value)
                {
                    lastPromotion = value;
                    OnPropertyChanged("LastPromotion");
                    OnPropertyChanged("Error");
                }
            }
        }

        [Alias("Folgejahrgang")]
        public int NextClassYear
        {
            // Gives 8 for year 7; a missing year gives 0 rather than null.
            get { return ClassYear.HasValue ? ClassYear.Value + 1 : 0; }
        }

        private string teacher;
        [Persistent]
        [Alias("Klassenlehrer")]
        public string Teacher
        {
            get { return teacher; }
            set
            {
                if (teacher != value)
                {
                    teacher = value;
                    OnPropertyChanged("Teacher");
                }
            }
        }
        
        private string teacherAbbreviation;
        [Persistent]
        [Alias("Klassenlehrerkürzel")]
        public string TeacherAbbreviation
        {
            get { return teacherAbbreviation; }
            set
            {
                if (teacherAbbreviation != value)
                {
                    teacherAbbreviation = value;
                    OnPropertyChanged("TeacherAbbreviation");
                }
            }
        }
        
        private string note;
        [Persistent, MaxLength]
        [Alias("Notiz")]
        public string Note
        {
            get { return note; }
            set
            {
                if (note != value)
                {
                    note = value;
                    OnPropertyChanged("Note");
                }
            }
        }

        private string description;
        public string Description
        {
            // Without an explicit description, the class name is shown. Setting this raises no
            // change notification.
            get { return description ?? ClassName; }
            set { description = value; }
        }

        private int studentCount;
        [Alias("Anzahl Schüler")]
        public int StudentCount
        {
            get { return studentCount; }
            // Private because the value is derived only from the student repository, through the
            // constructor handler or RecountStudents.
            private set
            {
                if (studentCount != value)
                {
                    studentCount = value;
                    OnPropertyChanged("StudentCount");
                }
            }
        }

        public bool IsArchived
        {
            get
            {
                // For "Abgang 10a (x)" this is true: the prefix matches, '(' is past index 0, and
                // the last ')' follows it. "Abgang 10a" is false because it has no parentheses.
                return ClassName != null                    &&
                       ClassName.StartsWith("Abgang ")      &&
                       ClassName.IndexOf('(')   > 0         &&
                       ClassName.LastIndexOf(')') > ClassName.IndexOf('(');
            }
        }

        public bool IsInactive
        {
            get
            {
                // Only an exact " (inaktiv)" suffix counts; matching is case-sensitive.
                return ClassName != null                &&
                       ClassName.EndsWith(" (inaktiv)");
            }
        }

        public bool IsWildcard
        {
            get { return this == Wildcard.AllSchoolClasses; }
        }

        #endregion

        #region Methods

        public static void LoadRepository()
        {
            ((IBusinessObjectDataService)DataAccessManager.Provider).LoadRepository<SchoolClass>();
        }

        [NotNull]
        public static SchoolClass CreateNew(Boolean correctNullValues = false)
        {
            // LastPromotion is stored explicitly here, so a new class keeps today's timestamp
            // rather than falling back later.
            var schoolClass = new SchoolClass
            {
                LastPromotion   = SchoolTimestamp.Current.Timestamp
            };

            if (correctNullValues) CorrectNullValues(schoolClass);

            return schoolClass;
        }

        public static void CorrectNullValues(SchoolClass schoolClass)
        {
            // A missing setting gives year 0.
            var minClassYear = ((Int32?)Setting.Get("MinClassYear")).GetValueOrDefault();

            // Overwrites every listed property unconditionally, including values that are already
            // set, so it is meant for fresh objects.
            schoolClass.Tags                = String.Empty;
            schoolClass.ClassName           = String.Empty;
            schoolClass.ClassYear           = minClassYear;
            schoolClass.Teacher             = String.Empty;
            schoolClass.TeacherAbbreviation = String.Empty;
            schoolClass.Note                = String.Empty;
        }

        public override void CorrectNullValues()
        {
            CorrectNullValues(this);
        }

        public override string ToString()
        {
            // Description can still be null when ClassName is null, so this guards against that.
            return Description ?? String.Empty;
        }
        #endregion
        #region Overrides

        public override String ValidatePropertyValue(String propertyName, Object propertyValue)
        {
            var caption = GetLocalizedName(propertyName);

            // An empty name and a missing year are rejected here. Any other property or value goes
            // to the base rules.
            if (propertyName == "ClassName" && String.IsNullOrEmpty((String)propertyValue))
            {
                return String.Format(Ttg.Text.Resources.Strings.ValueMustNotBeEmpty, caption);
            }

            if (propertyName == "ClassYear" && propertyValue == null)
            {
                return String.Format(Ttg.Text.Resources.Strings.ValueMustNotBeEmpty, caption);
            }

            return base.ValidatePropertyValue(propertyName, propertyValue);
        }

        public override void Load([NotNull] System.Data.IDataReader reader)
        {
            // A deleted object cannot be reloaded.
            if (IsDeleted) throw new InvalidOperationException();

            LoadFromDataReader(reader);

            // Only the first load registers the instance, so reloading does not add duplicates to
            // the repository.
            if (!IsLoaded)
            {
                repository.Add(this);
                IsLoaded = true;
            }

            // Freshly loaded data counts as stored and unchanged.
            IsNew = false;
            HasChanged = false;
        }

        public override void Save()
        {
            // Invalid objects are skipped silently, without an exception.
            if (!String.IsNullOrEmpty(Error)) return;

            // Remembers whether this call opened the connection, so an outer caller's open
            // connection is reused and left open.
            var isConnectionClosed = !DataAccessManager.Provider.IsConnectionOpen;
            try
            {
                if (isConnectionClosed) DataAccessManager.Provider.OpenConnection(true);

                // The database is written only when something changed. An unchanged new object is
                // still registered below.
                if (HasChanged)
                {
                    DataAccessManager.Provider.SaveBusinessObject(this);
                    HasChanged = false;
                }

                if (IsNew)
                {
                    repository.Add(this);
                    IsNew = false;
                }

                // Clears any deleted mark, because the object is now live in the repository.
                IsDeleted = false;
            }
            finally
            {
                if (isConnectionClosed) DataAccessManager.Provider.CloseConnection();
            }
        }

        public override void Delete()
        {
            if (IsDeleted) return;

            var isConnectionClosed = !DataAccessManager.Provider.IsConnectionOpen;
            try
            {
                if (isConnectionClosed) DataAccessManager.Provider.OpenConnection(true);

                // Copied into a list because removing or deleting students raises repository
                // changes while the loop runs.
                var students = new List<Student>(Student.Repository.Where(r => r.SchoolClass == this));

                // With cascading deletes the provider handles the rows, so students only get
                // Remove; otherwise each student is deleted on its own first.
                if (DataAccessManager.Provider.CanDeleteCascade)
                {
                    foreach (var student in students.ToList()) student.Remove();
                }
                else
                {
                    foreach (var student in students) student.Delete();
                }

                // A never-saved class has no row and no repository entry, so only its students are
                // handled.
                if (!IsNew)
                {
                    DataAccessManager.Provider.DeleteBusinessObject(this);
                    repository.RemoveReference(this);
                }
            }
            finally
            {
                if (isConnectionClosed) DataAccessManager.Provider.CloseConnection();
            }

            // Left marked as new and unchanged, so a later Save registers it again without
            // writing.
            IsNew = true;
            IsDeleted = true;
            HasChanged = false;
        }

        #endregion
        #region Public methods

        public void RecountStudents()
        {
            StudentCount = Student.Repository.Where(s => s.SchoolClass == this).Count();
        }

        /// <summary>
        /// Counts against a supplied student collection instead of the global repository.
        /// </summary>
        public void RecountStudents(IEnumerable<Student> studentRepository)
        {
            StudentCount = studentRepository.Where(s => s.SchoolClass == this).Count();
        }

        public bool IsDuplicateOf(SchoolClass schoolClass)
        {
            // Throws ArgumentNullException when no class is given.
            Release.Validate<ArgumentNullException>(schoolClass != null);

            return ClassYear    == schoolClass.ClassYear                &&
                   ClassName    == schoolClass.ClassName;
        }

        #endregion
        #region Equals and GetHashCode implementation

        public override bool Equals(object schoolClass)
        {
            return (schoolClass is SchoolClass) && Equals((SchoolClass)schoolClass);
        }

        public bool Equals(SchoolClass schoolClass)
        {
            if (schoolClass == null) return false;

            // Matches the same instance, the same Id, or the same year and name. Two unsaved
            // classes named "7a" in year 7 are therefore equal.
            return ((ReferenceEquals(this, schoolClass)) ||
                    ((Id.Equals(schoolClass.Id)) || IsDuplicateOf(schoolClass))
                   );
        }

        public override int GetHashCode()
        {
            // Equal classes may share only the Id or only year and name, so no field is common to all equal pairs.
            return 0;
        }

        #endregion
    }
}
