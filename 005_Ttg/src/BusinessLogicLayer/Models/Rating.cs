/*
 * Holds one text value per year and term slot (years 0 to 13, terms 1 and 2) for a single student
 * and subject pair. Two of those slots are chosen by reflection from property names built as
 * "Year{y}Term{t}": the current slot follows the student's class year and term, and the history
 * slot is set by SetHistory. Instances live in a private static repository that only this class
 * changes, and callers get a read-only wrapper of it. Load registers an instance in that
 * repository and in the student's Ratings the first time only. Save and Delete open a data
 * connection only when none is open and close only the one they opened.
 */
using Jalbebex.Ttg.DataAccessLayer;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Extensions;
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Reflection;

namespace Jalbebex.Ttg.BusinessLogicLayer.Models
{
  /// <summary>
  /// A rating is identified by its student and subject. Equality also accepts a matching Id, and
  /// the hash code depends on the student and subject alone.
  /// </summary>
  [BusinessObject("Ratings")]
  public sealed class Rating : BusinessObject, IEquatable<Rating>
  {
    /// <summary>
    /// The mutable repository stays private so that only Load, Save, Delete and Remove change its
    /// contents; outside code sees it through Repository.
    /// </summary>
    static readonly Repository<Rating> repository;
    Student student;
    Subject subject;
    /// <summary>
    /// An explicitly stored current value. While it is null, the Current getter falls back to the
    /// slot that matches the class year and term.
    /// </summary>
    string current;
    /// <summary>
    /// These 28 slot fields back properties whose names GetValue, SetValue, SetCurrent and
    /// SetHistory build at run time, so renaming a property silently breaks those lookups.
    /// </summary>
    string year0Term1;
    string year0Term2;
    string year1Term1;
    string year1Term2;
    string year2Term1;
    string year2Term2;
    string year3Term1;
    string year3Term2;
    string year4Term1;
    string year4Term2;
    string year5Term1;
    string year5Term2;
    string year6Term1;
    string year6Term2;
    string year7Term1;
    string year7Term2;
    string year8Term1;
    string year8Term2;
    string year9Term1;
    string year9Term2;
    string year10Term1;
    string year10Term2;
    string year11Term1;
    string year11Term2;
    string year12Term1;
    string year12Term2;
    string year13Term1;
    string year13Term2;
    /// <summary>
    /// currentProperty is set from the class year and term. historyProperty is set by SetHistory
    /// and is created lazily by History when it is still null.
    /// </summary>
    PropertyInfo currentProperty;
    PropertyInfo historyProperty;
    /// <summary>
    /// historyYear drives IsVisibleInHistory; historyTerm is stored alongside it by SetHistory.
    /// </summary>
    int historyYear;
    int historyTerm;

    /// <summary>
    /// The private repository must exist before the read-only wrapper is built around it, which is
    /// why these two lines come in this order.
    /// </summary>
    static Rating()
    {
      repository = new Repository<Rating>();
      Repository = new ReadOnlyRepository<Rating>(repository);
    }

    /// <summary>
    /// The current slot is taken from the class year and term, while the history slot starts at the
    /// term before it (see InitializeHistory).
    /// </summary>
    public Rating([NotNull]Student student, [NotNull]Subject subject)
      : this()
    {
      Release.Validate<ArgumentNullException>(student != null);
      Release.Validate<ArgumentNullException>(subject != null);
      Student = student;
      Subject = subject;

      int year = student.SchoolClass.GetClassYear();
      int term = student.SchoolClass.GetClassTerm();
      // SetCurrent does no range check, so a year or term with no matching slot property leaves
      // currentProperty null.
      SetCurrent(year, term);

      InitializeHistory();
    }

    Rating()
    {
    }

    [NotNull]
    public static ReadOnlyRepository<Rating> Repository { get; private set; }

    [Persistent]
    [ForeignKey(typeof(Student))]
    public Student Student
    {
      [DebuggerStepThrough]
      get
      {
        return student;
      }
      set
      {
        // Reference comparison means a change notification is raised only when a different
        // instance is assigned, whatever Student.Equals would say.
        if (!ReferenceEquals(student, value))
        {
          student = value;
          OnPropertyChanged("Student");
        }
      }
    } // Student

    [Persistent]
    [ForeignKey(typeof(Subject))]
    public Subject Subject
    {
      get
      {
        return subject;
      }
      set
      {
        if (!ReferenceEquals(subject, value))
        {
          subject = value;
          OnPropertyChanged("Subject");
        }
      }
    } // Subject

    [Persistent]
    [MaxLength]
    public string Year0Term1
    {
      get
      {
        return year0Term1;
      }
      set
      {
        // String inequality compares text, so assigning equal text raises no notification. Every
        // slot setter below follows the same pattern.
        if (year0Term1 != value)
        {
          year0Term1 = value;
          OnPropertyChanged("Year0Term1");
        }
      }
    } // Year0Term1

    [Persistent]
    [MaxLength]
    public string Year0Term2
    {
      get
      {
        return year0Term2;
      }
      set
      {
        if (year0Term2 != value)
        {
          year0Term2 = value;
          OnPropertyChanged("Year0Term2");
        }
      }
    } // Year0Term2

    [Persistent]
    [MaxLength]
    public string Year1Term1
    {
      get
      {
        return year1Term1;
      }
      set
      {
        if (year1Term1 != value)
        {
          year1Term1 = value;
          OnPropertyChanged("Year1Term1");
        }
      }
    } // Year1Term1

    [Persistent]
    [MaxLength]
    public string Year1Term2
    {
      get
      {
        return year1Term2;
      }
      set
      {
        if (year1Term2 != value)
        {
          year1Term2 = value;
          OnPropertyChanged("Year1Term2");
        }
      }
    } // Year1Term2

    [Persistent]
    [MaxLength]
    public string Year2Term1
    {
      get
      {
        return year2Term1;
      }
      set
      {
        if (year2Term1 != value)
        {
          year2Term1 = value;
          OnPropertyChanged("Year2Term1");
        }
      }
    } // Year2Term1

    [Persistent]
    [MaxLength]
    public string Year2Term2
    {
      get
      {
        return year2Term2;
      }
      set
      {
        if (year2Term2 != value)
        {
          year2Term2 = value;
          OnPropertyChanged("Year2Term2");
        }
      }
    } // Year2Term2

    [Persistent]
    [MaxLength]
    public string Year3Term1
    {
      get
      {
        return year3Term1;
      }
      set
      {
        if (year3Term1 != value)
        {
          year3Term1 = value;
          OnPropertyChanged("Year3Term1");
        }
      }
    } // Year3Term1

    [Persistent]
    [MaxLength]
    public string Year3Term2
    {
      get
      {
        return year3Term2;
      }
      set
      {
        if (year3Term2 != value)
        {
          year3Term2 = value;
          OnPropertyChanged("Year3Term2");
        }
      }
    } // Year3Term2

    [Persistent]
    [MaxLength]
    public string Year4Term1
    {
      get
      {
        return year4Term1;
      }
      set
      {
        if (year4Term1 != value)
        {
          year4Term1 = value;
          OnPropertyChanged("Year4Term1");
        }
      }
    } // Year4Term1

    [Persistent]
    [MaxLength]
    public string Year4Term2
    {
      get
      {
        return year4Term2;
      }
      set
      {
        if (year4Term2 != value)
        {
          year4Term2 = value;
          OnPropertyChanged("Year4Term2");
        }
      }
    } // Year4Term2

    [Persistent]
    [MaxLength]
    public string Year5Term1
    {
      get
      {
        return year5Term1;
      }
      set
      {
        if (year5Term1 != value)
        {
          year5Term1 = value;
          OnPropertyChanged("Year5Term1");
        }
      }
    } // Year5Term1

    [Persistent]
    [MaxLength]
    public string Year5Term2
    {
      get
      {
        return year5Term2;
      }
      set
      {
        if (year5Term2 != value)
        {
          year5Term2 = value;
          OnPropertyChanged("Year5Term2");
        }
      }
    } // Year5Term2

    [Persistent]
    [MaxLength]
    public string Year6Term1
    {
      get
      {
        return year6Term1;
      }
      set
      {
        if (year6Term1 != value)
        {
          year6Term1 = value;
          OnPropertyChanged("Year6Term1");
        }
      }
    } // Year6Term1

    [Persistent]
    [MaxLength]
    public string Year6Term2
    {
      get
      {
        return year6Term2;
      }
      set
      {
        if (year6Term2 != value)
        {
          year6Term2 = value;
          OnPropertyChanged("Year6Term2");
        }
      }
    } // Year6Term2

    [Persistent]
    [MaxLength]
    public string Year7Term1
    {
      get
      {
        return year7Term1;
      }
      set
      {
        if (year7Term1 != value)
        {
          year7Term1 = value;
          OnPropertyChanged("Year7Term1");
        }
      }
    } // Year7Term1

    [Persistent]
    [MaxLength]
    public string Year7Term2
    {
      get
      {
        return year7Term2;
      }
      set
      {
        if (year7Term2 != value)
        {
          year7Term2 = value;
          OnPropertyChanged("Year7Term2");
        }
      }
    } // Year7Term2

    [Persistent]
    [MaxLength]
    public string Year8Term1
    {
      get
      {
        return year8Term1;
      }
      set
      {
        if (year8Term1 != value)
        {
          year8Term1 = value;
          OnPropertyChanged("Year8Term1");
        }
      }
    } // Year8Term1

    [Persistent]
    [MaxLength]
    public string Year8Term2
    {
      get
      {
        return year8Term2;
      }
      set
      {
        if (year8Term2 != value)
        {
          year8Term2 = value;
          OnPropertyChanged("Year8Term2");
        }
      }
    } // Year8Term2

    [Persistent]
    [MaxLength]
    public string Year9Term1
    {
      get
      {
        return year9Term1;
      }
      set
      {
        if (year9Term1 != value)
        {
          year9Term1 = value;
          OnPropertyChanged("Year9Term1");
        }
      }
    } // Year9Term1

    [Persistent]
    [MaxLength]
    public string Year9Term2
    {
      get
      {
        return year9Term2;
      }
      set
      {
        if (year9Term2 != value)
        {
          year9Term2 = value;
          OnPropertyChanged("Year9Term2");
        }
      }
    } // Year9Term2

    [Persistent]
    [MaxLength]
    public string Year10Term1
    {
      get
      {
        return year10Term1;
      }
      set
      {
        if (year10Term1 != value)
        {
          year10Term1 = value;
          OnPropertyChanged("Year10Term1");
        }
      }
    } // Year10Term1

    [Persistent]
    [MaxLength]
    public string Year10Term2
    {
      get
      {
        return year10Term2;
      }
      set
      {
        if (year10Term2 != value)
        {
          year10Term2 = value;
          OnPropertyChanged("Year10Term2");
        }
      }
    } // Year10Term2

    [Persistent]
    [MaxLength]
    public string Year11Term1
    {
      get
      {
        return year11Term1;
      }
      set
      {
        if (year11Term1 != value)
        {
          year11Term1 = value;
          OnPropertyChanged("Year11Term1");
        }
      }
    } // Year11Term1

    [Persistent]
    [MaxLength]
    public string Year11Term2
    {
      get
      {
        return year11Term2;
      }
      set
      {
        if (year11Term2 != value)
        {
          year11Term2 = value;
          OnPropertyChanged("Year11Term2");
        }
      }
    } // Year11Term2

    [Persistent]
    [MaxLength]
    public string Year12Term1
    {
      get
      {
        return year12Term1;
      }
      set
      {
        if (year12Term1 != value)
        {
          year12Term1 = value;
          OnPropertyChanged("Year12Term1");
        }
      }
    } // Year12Term1

    [Persistent]
    [MaxLength]
    public string Year12Term2
    {
      get
      {
        return year12Term2;
      }
      set
      {
        if (year12Term2 != value)
        {
          year12Term2 = value;
          OnPropertyChanged("Year12Term2");
        }
      }
    } // Year12Term2

    [Persistent]
    [MaxLength]
    public string Year13Term1
    {
      get
      {
        return year13Term1;
      }
      set
      {
        if (year13Term1 != value)
        {
          year13Term1 = value;
          OnPropertyChanged("Year13Term1");
        }
      }
    } // Year13Term1

    [Persistent]
    [MaxLength]
    public string Year13Term2
    {
      get
      {
        return year13Term2;
      }
      set
      {
        if (year13Term2 != value)
        {
          year13Term2 = value;
          OnPropertyChanged("Year13Term2");
        }
      }
    } // Year13Term2

    /// <summary>
    /// True only while an explicit Current value is stored; the fallback read from a slot does not
    /// count.
    /// </summary>
    public bool HasCurrentValue
    {
      get
      {
        return current != null;
      }
    } // HasCurrentValue

    [Persistent]
    [MaxLength]
    [DefaultValue(null)]
    public string Current
    {
      get
      {
        // The slot is re-resolved on every read, so the fallback follows changes to the school
        // class. For example, with class year 5 and term 2 it returns Year5Term2. Setting Current
        // back to null restores this fallback.
        if (current == null)
        {
          UpdateCurrent();
          return (string)currentProperty.GetValue(this, null);
        }
        else
        {
          return current;
        }
      }
      set
      {
        if (current != value)
        {
          current = value;
          OnPropertyChanged("Current");
        }
      }
    } // Current

    /// <summary>
    /// Reads and writes whichever slot SetHistory last selected.
    /// </summary>
    public string History
    {
      get
      {
        if (historyProperty == null)
        {
          InitializeHistory();
        }
        return (string)historyProperty.GetValue(this, null);
      }
      set
      {
        if (historyProperty == null)
        {
          InitializeHistory();
        }
        // Writing through reflection calls the slot's own setter, which raises that slot's
        // notification before History is raised as well.
        if ((string)historyProperty.GetValue(this, null) != value)
        {
          historyProperty.SetValue(this, value, null);
          OnPropertyChanged("History");
        }
      }
    } // History

    /// <summary>
    /// A missing class year hides the rating. Shared tags between the student and the subject show
    /// it. Otherwise the subject decides for the class year.
    /// </summary>
    public bool IsVisible
    {
      get
      {
        if (Student != null && Subject != null)
        {
          if (!Student.SchoolClass.ClassYear.HasValue)
          {
            return false;
          }

          if (Student.HasIntersectingTags(Subject))
          {
            return true;
          }

          return Subject.GetVisibility(Student.SchoolClass.ClassYear, Student);
        }

        return false;
      }
    } // IsVisible

    public bool IsVisibleInHistory
    {
      get
      {
        if (Student != null && Subject != null)
        {
          // Unlike IsVisible, this uses the selected history year and does not require the class
          // year to have a value.
          var yearLevel = historyYear;
       
          if (Student.HasIntersectingTags(Subject))
          {
            return true;
          }

          return Subject.GetVisibility(yearLevel, Student);
        }

        return false;
      }
    } // IsVisibleInHistory

    public static void LoadRepository()
    {
      DataAccessManager.Provider.LoadRepository<Rating>();
    } // LoadRepository

    /// <summary>
    /// Passing correctNullValues as true replaces every slot and Tags with empty strings before the
    /// rating is returned.
    /// </summary>
    public static Rating CreateNew([NotNull]Student student, [NotNull]Subject subject, bool correctNullValues = false)
    {
      Release.Validate<ArgumentNullException>(student != null);
      Release.Validate<ArgumentNullException>(subject != null);

      var rating = new Rating(student, subject);

      if (correctNullValues)
      {
        CorrectNullValues(rating);
      }

      return rating;
    } // CreateNew(Student, Subject)

    /// <summary>
    /// Overwrites all 28 slots and Tags with string.Empty, not only the null ones; Current is left
    /// alone. Each slot that actually changes raises its notification.
    /// </summary>
    public static void CorrectNullValues(Rating rating)
    {
      rating.Tags = string.Empty;
      rating.Year0Term1 = string.Empty;
      rating.Year0Term2 = string.Empty;
      rating.Year1Term1 = string.Empty;
      rating.Year1Term2 = string.Empty;
      rating.Year2Term1 = string.Empty;
      rating.Year2Term2 = string.Empty;
      rating.Year3Term1 = string.Empty;
      rating.Year3Term2 = string.Empty;
      rating.Year4Term1 = string.Empty;
      rating.Year4Term2 = string.Empty;
      rating.Year5Term1 = string.Empty;
      rating.Year5Term2 = string.Empty;
      rating.Year6Term1 = string.Empty;
      rating.Year6Term2 = string.Empty;
      rating.Year7Term1 = string.Empty;
      rating.Year7Term2 = string.Empty;
      rating.Year8Term1 = string.Empty;
      rating.Year8Term2 = string.Empty;
      rating.Year9Term1 = string.Empty;
      rating.Year9Term2 = string.Empty;
      rating.Year10Term1 = string.Empty;
      rating.Year10Term2 = string.Empty;
      rating.Year11Term1 = string.Empty;
      rating.Year11Term2 = string.Empty;
      rating.Year12Term1 = string.Empty;
      rating.Year12Term2 = string.Empty;
      rating.Year13Term1 = string.Empty;
      rating.Year13Term2 = string.Empty;
    } // CorrectNullValues(Rating)

    public override void CorrectNullValues()
    {
      CorrectNullValues(this);
    } // CorrectNullValues

    // BusinessObject

    public override void Load([NotNull]IDataReader reader)
    {
      // A deleted rating cannot be reloaded.
      if (IsDeleted)
        throw new InvalidOperationException();

      // Load from IDataReader
      LoadFromDataReader(reader);

      // Add to repository
      if (!IsLoaded)
      {
        // Registration happens only on the first load, so reloading refreshes the fields without
        // adding duplicates. Student.Ratings depends on Student having been filled in by
        // LoadFromDataReader.
        repository.Add(this);
        Student.Ratings.Add(this);
        IsLoaded = true;
      }
      // After loading, the object counts as existing and unchanged, whatever the assignments
      // during the load did.
      IsNew = false;
      HasChanged = false;

      // Set current/history properties
      var year = student.SchoolClass.GetClassYear();
      var term = student.SchoolClass.GetClassTerm();
      // Unlike the constructor, Load points history at the current term itself. For example, year
      // 5 term 2 gives Year5Term2 for both current and history. SetHistory validates the range
      // here.
      SetCurrent(year, term);
      SetHistory(year, term);
    }

    public override void Save()
    {
      // Only a connection opened here is closed in finally, so calling this inside a caller's open
      // connection leaves that connection open.
      var isClosingConnection = !DataAccessManager.Provider.IsConnectionOpen;
      try
      {
        if (isClosingConnection)
          DataAccessManager.Provider.OpenConnection(true);

        // The provider is called only when something changed. A new rating is also added to the
        // repository, even if it had no changes to write.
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

        // A successful save clears the deleted flag.
        IsDeleted = false;
      }
      finally
      {
        if (isClosingConnection)
          DataAccessManager.Provider.CloseConnection();
      }
    } // Save

    public override void Delete()
    {
      // Repeated calls do nothing once the rating is deleted.
      if (IsDeleted)
        return;

      var isClosingConnection = !DataAccessManager.Provider.IsConnectionOpen;
      try
      {
        if (isClosingConnection)
          DataAccessManager.Provider.OpenConnection(true);

        // A rating that was never saved has nothing to delete in storage, so only the flags below
        // change.
        if (!IsNew)
        {
          DataAccessManager.Provider.DeleteBusinessObject(this);
          repository.RemoveReference(this);
        }
      }
      finally
      {
        if (isClosingConnection)
          DataAccessManager.Provider.CloseConnection();
      }
      // These flags are set after finally, so they stay unchanged if the provider throws.
      IsNew = true;
      IsDeleted = true;
      HasChanged = false;
    } // Delete

    // Properties

    [DebuggerStepThrough]
    public string GetValue(int year, int term)
    {
      Release.Validate<ArgumentOutOfRangeException>(year >= 0 && year <= 13);
      Release.Validate<ArgumentOutOfRangeException>(term >= 1 && term <= 2);
      // For example, year 3 and term 1 read the property Year3Term1.
      return (string)GetType().GetProperty(string.Format("Year{0}Term{1}", year, term)).GetValue(this, null);
    }

    [DebuggerStepThrough]
    public void SetValue(int year, int term, string value)
    {
      Release.Validate<ArgumentOutOfRangeException>(year >= 0 && year <= 13);
      Release.Validate<ArgumentOutOfRangeException>(term >= 1 && term <= 2);
      GetType().GetProperty(string.Format("Year{0}Term{1}", year, term)).SetValue(this, value, null);
    }
    
    public bool IsDuplicateOf(Rating rating)
    {
      Release.Validate<ArgumentNullException>(rating != null);
      // Compares by the student's and subject's own Equals. A null argument is rejected.
      return this.Student.Equals(rating.Student) && this.Subject.Equals(rating.Subject);
    } // IsDuplicateOf

    public override bool Equals(object rating)
    {
      return rating is Rating && Equals((Rating)rating);
    } // Equals(object)

    /// <summary>
    /// Same reference or same Id means equal. Different Ids still count as equal when the student
    /// and subject match, so two separate objects for the same pair compare equal.
    /// </summary>
    public bool Equals(Rating rating)
    {
      if (rating == null)
        return false;

      if (!ReferenceEquals(this, rating))
      {
        if (!Id.Equals(rating.Id))
        {
          return IsDuplicateOf(rating);
        }
      }
      return true;
    } // Equals(Rating)

    public override int GetHashCode()
    {
      // Uses only Student and Subject, so reassigning either changes the hash. A rating must not
      // change these while it sits in a hashed collection. The value is (91 + student hash) * 7 +
      // subject hash.
      return ((13 * 7 + Student.GetHashCode()) * 7) + this.Subject.GetHashCode();
    } // GetHashCode

    /// <summary>
    /// Rejects years outside 0 to 13 and terms other than 1 or 2. It then raises both notifications
    /// so anything bound to History or IsVisibleInHistory refreshes.
    /// </summary>
    public void SetHistory(int year, int term)
    {
      Release.Validate<ArgumentOutOfRangeException>(year >= 0 && year <= 13);
      Release.Validate<ArgumentOutOfRangeException>(term == 1 || term == 2);
      historyYear = year;
      historyTerm = term;
      historyProperty = typeof(Rating).GetProperty(string.Format("Year{0}Term{1}", year, term));
      OnPropertyChanged("History");
      OnPropertyChanged("IsVisibleInHistory");
    } // SetHistory

    /// <summary>
    /// Takes the rating out of the repository without touching storage. It marks the rating new,
    /// deleted and changed; Delete by contrast clears the changed flag.
    /// </summary>
    public void Remove()
    {
      repository.RemoveReference(this);
      IsNew = true;
      IsDeleted = true;
      HasChanged = true;
    } // Remove

    // Private methods

    void UpdateCurrent()
    {
      int year = student.SchoolClass.GetClassYear();
      int term = student.SchoolClass.GetClassTerm();
      SetCurrent(year, term);
    } // UpdateCurrent

    void SetCurrent(int year, int term)
    {
      // GetProperty returns null when no property has the built name, for example year 14.
      currentProperty = typeof(Rating).GetProperty(string.Format("Year{0}Term{1}", year, term));
    } // SetCurrent

    /// <summary>
    /// Selects the term before the current one. Year 5 term 1 gives year 4 term 2, and year 5 term
    /// 2 gives year 5 term 1. Year 0 term 1 gives year -1, which is clamped to year 0 term 2. Any
    /// term other than 1 becomes term 1 of the same year.
    /// </summary>
    void InitializeHistory()
    {
      var year = student.SchoolClass.GetClassYear();
      var term = student.SchoolClass.GetClassTerm();
      if (term == 1)
      {
        term = 2;
        year--;
      }
      else
      {
        term = 1;
      }
      // Clamping keeps the year within the range SetHistory accepts.
      if (year < 0)
      {
        year = 0;
      }
      if (year > 13)
      {
        year = 13;
      }
      SetHistory(year, term);
    } // InitializeHistory
  }
} // Jalbebex.Ttg.BusinessLogicLayer.Models
