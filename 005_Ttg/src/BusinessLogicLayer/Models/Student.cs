/*
 * Holds one persisted student record: personal, contact, counselling and legacy attendance fields.
 * Each setter raises property-change notifications, most of them also "Error" so bound views
 * revalidate. Instances live in a private static repository that is exposed read-only; Load, Save,
 * Delete and Remove keep that repository, the data provider's connection and the IsNew, IsDeleted
 * and HasChanged flags in step. Attendance values are read and written through per-student Rating
 * objects on special subjects; these are created on first access and seeded from the obsolete
 * decimal fields. Graded ratings feed plain and weighted averages, and class, names, gender and
 * birthday drive duplicate detection and a SHA-256 fingerprint.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.DataAccessLayer;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Extensions;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.Text.Resources;

namespace Jalbebex.Ttg.BusinessLogicLayer.Models
{
  [BusinessObject("Students")]
  public sealed class Student : BusinessObject, IEquatable<Student>
  {
    /// <summary>
    /// Writable store of loaded and saved students. Only this class adds to it (Load, Save) or
    /// removes from it (Delete, Remove); other code sees it through the read-only Repository
    /// wrapper.
    /// </summary>
    private static readonly Repository<Student> repository;
    private SchoolClass schoolClass;
    private string introductionYear;
    private string lastName;
    private string firstName;
    private string properName;
    private string gender;
    private DateTime? birthday;
    private string birthplace;
    private string nationality;
    private string denomination;
    private string street;
    private string zipCode;
    private string place;
    private string telephone;
    private string cell;
    private string email;
    private string note;
    private bool? isInclusion;
    private byte[] picture;
    private string parentName;
    private string parentAddress;
    private string parentTelephone;
    private string parentHandy;
    private string parentEmail;
    private string contactName;
    private string contactTelephone;
    private string contactHandy;
    private string trend;
    private string request;
    private string recommendation;
    private string decision;
    private DateTime? consultationDate;
    private DateTime? consultationTime;
    private DateTime? registrationDate;
    private string targetSchool;
    private string reason;
    private string description;
    private decimal? absence;
    private decimal? absenceWithoutExcuse;
    private decimal? delay;
    private DateTime? releaseDate;
    private DateTime? exitDate;
    /// <summary>
    /// Cached attendance ratings, null until the first Get/Set call for that kind fills them
    /// through GetOrAddTimeRating. After that, every call uses the same Rating object.
    /// </summary>
    private Rating absenceRating;
    private Rating absenceWithoutExcuseRating;
    private Rating delayRating;
    private string primaryContactTitle;
    private string primaryContactTitleExtended;
    private string primaryContactLastName;
    private string primaryContactFirstName;
    private string primaryContactAddress;
    private string primaryContactTelephone;
    private string primaryContactHandy;
    private string primaryContactEmail;
    private string secondaryContactTitle;
    private string secondaryContactTitleExtended;
    private string secondaryContactLastName;
    private string secondaryContactFirstName;
    private string secondaryContactAddress;
    private string secondaryContactTelephone;
    private string secondaryContactHandy;
    private string secondaryContactEmail;
    private bool? isSharedAddress;
    /// <summary>
    /// Backing list for Ratings. The private constructor sets it to an empty list, so instances
    /// built through either constructor start with a non-null, empty list.
    /// </summary>
    private List<Rating> arm;

    /// <summary>
    /// The writable repository is created first because the read-only view wraps that exact
    /// instance; anything this class adds later shows up through Repository.
    /// </summary>
    static Student()
    {
      repository = new Repository<Student>();
      Repository = new ReadOnlyRepository<Student>(repository);
    }

    /// <summary>
    /// Chains to the private constructor so Ratings exists before the class is assigned. Assigning
    /// through the property, not the field, raises notifications and recounts the class's students
    /// unless IsLoading is set.
    /// </summary>
    public Student([NotNull] SchoolClass schoolClass)
      : this()
    {
      Release.Validate<ArgumentNullException>(schoolClass != null, null);
      SchoolClass = schoolClass;
    }

    /// <summary>
    /// Gives every instance an empty rating list. CreateRatings or GetOrAddTimeRating fill it
    /// later.
    /// </summary>
    private Student() => Ratings = new List<Rating>();

    [NotNull]
    public static ReadOnlyRepository<Student> Repository { get; private set; }

    public List<Rating> Ratings
    {
      [DebuggerStepThrough] get => arm;
      private set => arm = value;
    }

    [Persistent]
    [ForeignKey(typeof (SchoolClass))]
    [NotNull]
    public SchoolClass SchoolClass
    {
      [DebuggerStepThrough] get => schoolClass;
      // Null is rejected and reassigning the same class is a no-op. The field is stored before any
      // recount, so the previous class and the new class both count from the updated assignment.
      // Recounts are skipped while IsLoading is set, which keeps bulk loading from recounting once
      // per student.
      set
      {
        Release.Validate<ArgumentNullException>(value != null, null);
        if (this.schoolClass == value)
          return;
        SchoolClass schoolClass = this.schoolClass;
        this.schoolClass = value;
        OnPropertyChanged("SchoolClass");
        OnPropertyChanged("Error");
        if (schoolClass != null && !IsLoading)
          schoolClass.RecountStudents();
        if (this.schoolClass == null || IsLoading)
          return;
        this.schoolClass.RecountStudents();
      }
    }

    [Alias("Klasse")]
    public string ClassName => SchoolClass.ClassName;

    [Persistent]
    [Alias("Einschulung")]
    public string IntroductionYear
    {
      get => introductionYear;
      set
      {
        // String setters in this class share one pattern. An unchanged value (ordinal string
        // equality, with null equal to null) returns without raising events. Otherwise the field
        // is stored, and listeners for the property and, in most cases, for Error are notified.
        if (!(introductionYear != value))
          return;
        introductionYear = value;
        OnPropertyChanged("IntroductionYear");
        OnPropertyChanged("Description");
        OnPropertyChanged("Error");
      }
    }

    [Persistent]
    [DynamicTransfer]
    [Alias("Nachname")]
    public string LastName
    {
      get => lastName;
      set
      {
        // Description is notified as well because its default text is built from LastName and
        // FirstName.
        if (!(lastName != value))
          return;
        lastName = value;
        OnPropertyChanged("LastName");
        OnPropertyChanged("Description");
        OnPropertyChanged("Error");
      }
    }

    [DynamicTransfer]
    [Alias("Vorname")]
    [Persistent]
    public string FirstName
    {
      get => firstName;
      set
      {
        if (!(firstName != value))
          return;
        firstName = value;
        OnPropertyChanged("FirstName");
        OnPropertyChanged("Description");
        OnPropertyChanged("Error");
      }
    }

    [Alias("Geschlecht")]
    [DynamicTransfer]
    [Persistent]
    public string Gender
    {
      get => gender;
      set
      {
        if (!(gender != value))
          return;
        gender = value;
        OnPropertyChanged("Gender");
        OnPropertyChanged("Error");
      }
    }

    [Alias("Geburtsdatum")]
    [DynamicTransfer]
    [Persistent]
    public DateTime? Birthday
    {
      get => birthday;
      set
      {
        DateTime dateTime;
        // Returns without change when both values are null, or when both have values whose date
        // parts match. For example, replacing a stored day with the same day at 09:15 raises
        // nothing, while going from null to a value or the other way counts as a change.
        if ((birthday.HasValue || !value.HasValue) && (!birthday.HasValue || value.HasValue) && (!birthday.HasValue || !value.HasValue || birthday.Value.Date.Equals(value.Value.Date)))
          return;
        // Only the date part is stored. A value carrying a time of 14:30 is kept as midnight of
        // that day, which keeps Age and the duplicate checks independent of time of day.
        if (value.HasValue)
        {
          Student student = this;
          dateTime = value.GetValueOrDefault();
          DateTime date = dateTime.Date;
          student.birthday = date;
        }
        else
          birthday = new DateTime?();
        // Age depends on the birthday, so its listeners are notified as well.
        OnPropertyChanged("Birthday");
        OnPropertyChanged("Age");
        OnPropertyChanged("Error");
      }
    }

    [DynamicTransfer]
    [Alias("Rufname")]
    [Persistent]
    public string ProperName
    {
      get => properName;
      set
      {
        if (!(properName != value))
          return;
        properName = value;
        OnPropertyChanged("ProperName");
        OnPropertyChanged("Error");
      }
    }

    /// <summary>
    /// -1 stands for a missing birthday, since valid months run from 1 to 12.
    /// </summary>
    [Alias("Geburtsmonat")]
    public int BirthMonth => birthday?.Month ?? -1;

    /// <summary>
    /// -1 stands for a missing birthday, since valid days run from 1 to 31.
    /// </summary>
    [Alias("Geburtstag")]
    public int DayOfBirth => birthday?.Day ?? -1;

    /// <summary>
    /// The month name follows the current culture's "MMMM" format; "????" is returned when no
    /// birthday is set.
    /// </summary>
    [Alias("Geburtsmonat Text")]
    public string BirthMonthText => birthday?.ToString("MMMM") ?? "????";

    [Alias("Alter")]
    public int Age
    {
      // Whole years up to MyDateTime.Today. It starts from the difference of calendar years and
      // subtracts one if this year's birthday is still ahead. Example: born 14 calendar years ago,
      // on the day after today's month and day, gives 14, then 13. With no birthday the result is
      // 0.
      get
      {
        var num = 0;
        if (Birthday.HasValue)
        {
          DateTime today = MyDateTime.Today;
          num = today.Year - Birthday.Value.Year;
          if (Birthday.Value > today.AddYears(-num))
            --num;
        }
        return num;
      }
    }

    [Alias("Geburtsort")]
    [DynamicTransfer]
    [Persistent]
    public string Birthplace
    {
      get => birthplace;
      set
      {
        if (!(birthplace != value))
          return;
        birthplace = value;
        OnPropertyChanged("Birthplace");
        OnPropertyChanged("Error");
      }
    }

    [Alias("Staatsangehörigkeit")]
    [DynamicTransfer]
    [Persistent]
    public string Nationality
    {
      get => nationality;
      set
      {
        if (!(nationality != value))
          return;
        nationality = value;
        OnPropertyChanged("Nationality");
        OnPropertyChanged("Error");
      }
    }

    [Alias("Religionszugehörigkeit")]
    [DynamicTransfer]
    [Persistent]
    public string Denomination
    {
      get => denomination;
      set
      {
        if (!(denomination != value))
          return;
        denomination = value;
        OnPropertyChanged("Denomination");
        OnPropertyChanged("Error");
      }
    }

    [Persistent]
    [DynamicTransfer]
    [Alias("Straße")]
    public string Street
    {
      get => street;
      set
      {
        if (!(street != value))
          return;
        street = value;
        OnPropertyChanged("Street");
        OnPropertyChanged("Error");
      }
    }

    [Alias("PLZ")]
    [Persistent]
    [DynamicTransfer]
    public string ZipCode
    {
      get => zipCode;
      set
      {
        if (!(zipCode != value))
          return;
        zipCode = value;
        OnPropertyChanged("ZipCode");
        OnPropertyChanged("Error");
      }
    }

    [Alias("Ort")]
    [Persistent]
    [DynamicTransfer]
    public string Place
    {
      get => place;
      set
      {
        if (!(place != value))
          return;
        place = value;
        OnPropertyChanged("Place");
        OnPropertyChanged("Error");
      }
    }

    [Alias("Telefon")]
    [DynamicTransfer]
    [Persistent]
    public string Telephone
    {
      get => telephone;
      set
      {
        if (!(telephone != value))
          return;
        telephone = value;
        OnPropertyChanged("Telephone");
        OnPropertyChanged("Error");
      }
    }

    [Alias("Handy")]
    [Persistent]
    [DynamicTransfer]
    public string Cell
    {
      get => cell;
      set
      {
        if (!(cell != value))
          return;
        cell = value;
        OnPropertyChanged("Cell");
        OnPropertyChanged("Error");
      }
    }

    [DynamicTransfer]
    [Alias("E-Mail")]
    [Persistent]
    public string Email
    {
      get => email;
      set
      {
        if (!(email != value))
          return;
        email = value;
        OnPropertyChanged("Email");
        OnPropertyChanged("Error");
      }
    }

    [Alias("Notiz")]
    [DynamicTransfer]
    [MaxLength]
    [Persistent]
    public string Note
    {
      get => note;
      set
      {
        if (!(note != value))
          return;
        note = value;
        OnPropertyChanged("Note");
        OnPropertyChanged("Error");
      }
    }

    [Alias("RIK")]
    [MaxLength]
    [Persistent]
    public bool? IsInclusion
    {
      get => isInclusion;
      set
      {
        // null and false must stay distinct. GetValueOrDefault turns both into false, so HasValue
        // has to match as well before the value counts as unchanged.
        if (isInclusion.GetValueOrDefault() == value.GetValueOrDefault() && isInclusion.HasValue == value.HasValue)
          return;
        isInclusion = value;
        OnPropertyChanged("IsInclusion");
        OnPropertyChanged("Error");
      }
    }

    /// <summary>
    /// Tags is inherited. A tag string that is only whitespace counts as no tags.
    /// </summary>
    public bool HasAnyTag => !string.IsNullOrWhiteSpace(Tags);

    public bool HasInclusionTag => IsTagSet(Tag.Inclusion);

    /// <summary>
    /// Takes this student's tags from GetAllTags, drops the codes HS, RS and GY, and returns true
    /// as soon as any remaining tag is also set on the subject. It returns false when no other tag
    /// remains.
    /// </summary>
    public bool HasIntersectingTags(Subject subject) => GetAllTags().Where(t => t != "HS" && t != "RS" && t != "GY").Any(subject.IsTagSet);

    [Persistent]
    public byte[] Picture
    {
      get => picture;
      set
      {
        // Reference comparison: a new array with identical bytes still counts as a change and
        // raises notifications.
        if (picture == value)
          return;
        picture = value;
        OnPropertyChanged("Picture");
        OnPropertyChanged("Error");
      }
    }

    [Alias("Schülerbild")]
    public Image Image => HasImage ? new Bitmap(new MemoryStream(picture)) : null;

    [Persistent]
    [Obsolete]
    public string ParentName
    {
      get => parentName;
      set
      {
        if (!(parentName != value))
          return;
        parentName = value;
        OnPropertyChanged("ParentName");
        OnPropertyChanged("Error");
      }
    }

    [Persistent]
    [Obsolete]
    public string ParentAddress
    {
      get => parentAddress;
      set
      {
        if (!(parentAddress != value))
          return;
        parentAddress = value;
        OnPropertyChanged("ParentAddress");
        OnPropertyChanged("Error");
      }
    }

    [Persistent]
    [Obsolete]
    public string ParentTelephone
    {
      get => parentTelephone;
      set
      {
        if (!(parentTelephone != value))
          return;
        parentTelephone = value;
        OnPropertyChanged("ParentTelephone");
        OnPropertyChanged("Error");
      }
    }

    [Obsolete]
    [Persistent]
    public string ParentHandy
    {
      get => parentHandy;
      set
      {
        if (!(parentHandy != value))
          return;
        parentHandy = value;
        OnPropertyChanged("ParentHandy");
        OnPropertyChanged("Error");
      }
    }

    [Obsolete]
    [Persistent]
    public string ParentEmail
    {
      get => parentEmail;
      set
      {
        if (!(parentEmail != value))
          return;
        parentEmail = value;
        OnPropertyChanged("ParentEmail");
        OnPropertyChanged("Error");
      }
    }

    [Persistent]
    [Alias("Name Notfall")]
    public string ContactName
    {
      get => contactName;
      set
      {
        if (!(contactName != value))
          return;
        contactName = value;
        OnPropertyChanged("ContactName");
        OnPropertyChanged("Error");
      }
    }

    [Persistent]
    [Alias("Telefon Notfall")]
    public string ContactTelephone
    {
      get => contactTelephone;
      set
      {
        if (!(contactTelephone != value))
          return;
        contactTelephone = value;
        OnPropertyChanged("ContactTelephone");
        OnPropertyChanged("Error");
      }
    }

    [Alias("Handy Notfall")]
    [Persistent]
    public string ContactHandy
    {
      get => contactHandy;
      set
      {
        if (!(contactHandy != value))
          return;
        contactHandy = value;
        OnPropertyChanged("ContactHandy");
        OnPropertyChanged("Error");
      }
    }

    [Alias("Hauptkontakt Anrede")]
    [Persistent]
    public string PrimaryContactTitle
    {
      get => primaryContactTitle;
      set
      {
        if (!(primaryContactTitle != value))
          return;
        primaryContactTitle = value;
        OnPropertyChanged("PrimaryContactTitle");
        OnPropertyChanged("Error");
      }
    }

    [Persistent]
    [Alias("Hauptkontakt Titel")]
    public string PrimaryContactTitleExtended
    {
      get => primaryContactTitleExtended;
      set
      {
        if (!(primaryContactTitleExtended != value))
          return;
        primaryContactTitleExtended = value;
        OnPropertyChanged("PrimaryContactTitleExtended");
        OnPropertyChanged("Error");
      }
    }

    [Persistent]
    [Alias("Hauptkontakt Nachname")]
    public string PrimaryContactLastName
    {
      get => primaryContactLastName;
      set
      {
        if (!(primaryContactLastName != value))
          return;
        primaryContactLastName = value;
        OnPropertyChanged("PrimaryContactLastName");
        OnPropertyChanged("Error");
      }
    }

    [Persistent]
    [Alias("Hauptkontakt Vorname")]
    public string PrimaryContactFirstName
    {
      get => primaryContactFirstName;
      set
      {
        if (!(primaryContactFirstName != value))
          return;
        primaryContactFirstName = value;
        OnPropertyChanged("PrimaryContactFirstName");
        OnPropertyChanged("Error");
      }
    }

    [Persistent]
    [Alias("Hauptkontakt Adresse")]
    public string PrimaryContactAddress
    {
      get => primaryContactAddress;
      set
      {
        if (!(primaryContactAddress != value))
          return;
        primaryContactAddress = value;
        OnPropertyChanged("PrimaryContactAddress");
        OnPropertyChanged("Error");
      }
    }

    [Persistent]
    [Alias("Hauptkontakt Telefon")]
    public string PrimaryContactTelephone
    {
      get => primaryContactTelephone;
      set
      {
        if (!(primaryContactTelephone != value))
          return;
        primaryContactTelephone = value;
        OnPropertyChanged("PrimaryContactTelephone");
        OnPropertyChanged("Error");
      }
    }

    [Persistent]
    [Alias("Hauptkontakt Handy")]
    public string PrimaryContactHandy
    {
      get => primaryContactHandy;
      set
      {
        if (!(primaryContactHandy != value))
          return;
        primaryContactHandy = value;
        OnPropertyChanged("PrimaryContactHandy");
        OnPropertyChanged("Error");
      }
    }

    [Persistent]
    [Alias("Hauptkontakt Email")]
    public string PrimaryContactEmail
    {
      get => primaryContactEmail;
      set
      {
        if (!(primaryContactEmail != value))
          return;
        primaryContactEmail = value;
        OnPropertyChanged("PrimaryContactEmail");
        OnPropertyChanged("Error");
      }
    }

    [Persistent]
    [Alias("Nebenkontakt Anrede")]
    public string SecondaryContactTitle
    {
      get => secondaryContactTitle;
      set
      {
        if (!(secondaryContactTitle != value))
          return;
        secondaryContactTitle = value;
        OnPropertyChanged("SecondaryContactTitle");
        OnPropertyChanged("Error");
      }
    }

    [Alias("Nebenkontakt Titel")]
    [Persistent]
    public string SecondaryContactTitleExtended
    {
      get => secondaryContactTitleExtended;
      set
      {
        if (!(secondaryContactTitleExtended != value))
          return;
        secondaryContactTitleExtended = value;
        OnPropertyChanged("SecondaryContactTitleExtended");
        OnPropertyChanged("Error");
      }
    }

    [Alias("Nebenkontakt Nachname")]
    [Persistent]
    public string SecondaryContactLastName
    {
      get => secondaryContactLastName;
      set
      {
        if (!(secondaryContactLastName != value))
          return;
        secondaryContactLastName = value;
        OnPropertyChanged("SecondaryContactLastName");
        OnPropertyChanged("Error");
      }
    }

    [Persistent]
    [Alias("Nebenkontakt Vorname")]
    public string SecondaryContactFirstName
    {
      get => secondaryContactFirstName;
      set
      {
        if (!(secondaryContactFirstName != value))
          return;
        secondaryContactFirstName = value;
        OnPropertyChanged("SecondaryContactFirstName");
        OnPropertyChanged("Error");
      }
    }

    [Alias("Nebenkontakt Adresse")]
    [Persistent]
    public string SecondaryContactAddress
    {
      get => secondaryContactAddress;
      set
      {
        if (!(secondaryContactAddress != value))
          return;
        secondaryContactAddress = value;
        OnPropertyChanged("SecondaryContactAddress");
        OnPropertyChanged("Error");
      }
    }

    [Alias("Nebenkontakt Telefon")]
    [Persistent]
    public string SecondaryContactTelephone
    {
      get => secondaryContactTelephone;
      set
      {
        if (!(secondaryContactTelephone != value))
          return;
        secondaryContactTelephone = value;
        OnPropertyChanged("SecondaryContactTelephone");
        OnPropertyChanged("Error");
      }
    }

    [Alias("Nebenkontakt Handy")]
    [Persistent]
    public string SecondaryContactHandy
    {
      get => secondaryContactHandy;
      set
      {
        if (!(secondaryContactHandy != value))
          return;
        secondaryContactHandy = value;
        OnPropertyChanged("SecondaryContactHandy");
        OnPropertyChanged("Error");
      }
    }

    [Alias("Nebenkontakt Email")]
    [Persistent]
    public string SecondaryContactEmail
    {
      get => secondaryContactEmail;
      set
      {
        if (!(secondaryContactEmail != value))
          return;
        secondaryContactEmail = value;
        OnPropertyChanged("SecondaryContactEmail");
        OnPropertyChanged("Error");
      }
    }

    [Persistent]
    [Alias("Gemeinsame Adresse")]
    public bool? IsSharedAddress
    {
      get => true;
      set
      {
        if (isSharedAddress.GetValueOrDefault() == value.GetValueOrDefault() && isSharedAddress.HasValue == value.HasValue)
          return;
        isSharedAddress = value;
        OnPropertyChanged("IsSharedAddress");
        OnPropertyChanged("Error");
      }
    }

    [Persistent]
    [Alias("Trend")]
    public string Trend
    {
      get => trend;
      set
      {
        // From here on, the counselling fields notify only their own property and not Error.
        if (!(trend != value))
          return;
        trend = value;
        OnPropertyChanged("Trend");
      }
    }

    [Alias("Elternwunsch")]
    [Persistent]
    public string Request
    {
      get => request;
      set
      {
        if (!(request != value))
          return;
        request = value;
        OnPropertyChanged("Request");
      }
    }

    [Alias("Empfehlung")]
    [Persistent]
    public string Recommendation
    {
      get => recommendation;
      set
      {
        if (!(recommendation != value))
          return;
        recommendation = value;
        OnPropertyChanged("Recommendation");
      }
    }

    [Persistent]
    [Alias("Elternentscheidung")]
    public string Decision
    {
      get => decision;
      set
      {
        if (!(decision != value))
          return;
        decision = value;
        OnPropertyChanged("Decision");
      }
    }

    [Persistent]
    [Alias("Beratungsdatum")]
    public DateTime? ConsultationDate
    {
      get => consultationDate;
      set
      {
        DateTime? nullable = consultationDate;
        DateTime? dateTime = value;
        // Exact comparison, including the time of day, unlike Birthday, which compares dates only.
        // Null to null counts as unchanged, and null against any value counts as a change.
        if (nullable.HasValue == dateTime.HasValue && (!nullable.HasValue || nullable.GetValueOrDefault() == dateTime.GetValueOrDefault()))
          return;
        consultationDate = value;
        OnPropertyChanged("ConsultationDate");
      }
    }

    [Alias("Beratungsuhrzeit")]
    [Persistent]
    public DateTime? ConsultationTime
    {
      get => consultationTime;
      set
      {
        DateTime? nullable = consultationTime;
        DateTime? dateTime = value;
        if (nullable.HasValue == dateTime.HasValue && (!nullable.HasValue || nullable.GetValueOrDefault() == dateTime.GetValueOrDefault()))
          return;
        consultationTime = value;
        OnPropertyChanged("ConsultationTime");
      }
    }

    [Persistent]
    [Alias("Anmeldedatum")]
    public DateTime? RegistrationDate
    {
      get => registrationDate;
      set
      {
        DateTime? nullable = registrationDate;
        DateTime? dateTime = value;
        if (nullable.HasValue == dateTime.HasValue && (!nullable.HasValue || nullable.GetValueOrDefault() == dateTime.GetValueOrDefault()))
          return;
        registrationDate = value;
        OnPropertyChanged("RegistrationDate");
      }
    }

    [Alias("Aufnehmende Schule")]
    [Persistent]
    public string TargetSchool
    {
      get => targetSchool;
      set
      {
        if (!(targetSchool != value))
          return;
        targetSchool = value;
        OnPropertyChanged("TargetSchool");
      }
    }

    [Persistent]
    [Alias("Entlassdatum")]
    public DateTime? ReleaseDate
    {
      get => releaseDate;
      set
      {
        DateTime? nullable = releaseDate;
        DateTime? dateTime = value;
        if (nullable.HasValue == dateTime.HasValue && (!nullable.HasValue || nullable.GetValueOrDefault() == dateTime.GetValueOrDefault()))
          return;
        releaseDate = value;
        OnPropertyChanged("ReleaseDate");
      }
    }

    [Alias("Abgangsdatum")]
    [Persistent]
    public DateTime? ExitDate
    {
      get => exitDate;
      set
      {
        DateTime? nullable = exitDate;
        DateTime? dateTime = value;
        if (nullable.HasValue == dateTime.HasValue && (!nullable.HasValue || nullable.GetValueOrDefault() == dateTime.GetValueOrDefault()))
          return;
        exitDate = value;
        OnPropertyChanged("ExitDate");
      }
    }

    [MaxLength]
    [Alias("Begründung")]
    [Persistent]
    public string Reason
    {
      get => reason;
      set
      {
        if (!(reason != value))
          return;
        reason = value;
        OnPropertyChanged("Reason");
      }
    }

    /// <summary>
    /// Legacy value. Current absence data lives in the rating for the "Versäumniszeit" subject;
    /// this field is read only to seed that rating when GetOrAddTimeRating first creates it.
    /// </summary>
    [Persistent]
    [DynamicTransfer]
    [Obsolete]
    public decimal? Absence
    {
      get => absence;
      set
      {
        decimal? nullable = absence;
        decimal? num = value;
        // Decimal equality ignores scale, so changing 2.0 to 2.00 raises nothing. A change from
        // null to 0 is detected through HasValue.
        if (nullable.GetValueOrDefault() == num.GetValueOrDefault() && nullable.HasValue == num.HasValue)
          return;
        absence = value;
        OnPropertyChanged("Absence");
      }
    }

    [Obsolete]
    [Persistent]
    [DynamicTransfer]
    public decimal? AbsenceWithoutExcuse
    {
      get => absenceWithoutExcuse;
      set
      {
        decimal? nullable = absenceWithoutExcuse;
        decimal? num = value;
        if (nullable.GetValueOrDefault() == num.GetValueOrDefault() && nullable.HasValue == num.HasValue)
          return;
        absenceWithoutExcuse = value;
        OnPropertyChanged("AbsenceWithoutExcuse");
      }
    }

    [Obsolete]
    [Persistent]
    [DynamicTransfer]
    public decimal? Delay
    {
      get => delay;
      set
      {
        decimal? nullable = delay;
        decimal? num = value;
        if (nullable.GetValueOrDefault() == num.GetValueOrDefault() && nullable.HasValue == num.HasValue)
          return;
        delay = value;
        OnPropertyChanged("Delay");
      }
    }

    /// <summary>
    /// With a cached rating, a given class year and term selects the value stored for that slot,
    /// and "0" replaces a null value. If either argument is missing, Current is used instead. On
    /// the first call the rating is fetched or created and its Current is returned, whatever class
    /// year and term were passed.
    /// </summary>
    public string GetAbsence(int? selectedClassYear = null, int? selectedTerm = null)
    {
      if (absenceRating != null)
      {
        if (selectedClassYear.HasValue && selectedTerm.HasValue)
          return absenceRating?.GetValue(selectedClassYear.Value, selectedTerm.Value) ?? "0";
        return absenceRating?.Current ?? "0";
      }
      // The first access may create and save both a subject and a rating, so this getter can write
      // to the data store.
      absenceRating = GetOrAddTimeRating("Versäumniszeit");
      return absenceRating.Current;
    }

    /// <summary>
    /// Writes Current on the rating only; saving the rating is left to the caller.
    /// </summary>
    public void SetAbsence(string value)
    {
      if (absenceRating == null)
        absenceRating = GetOrAddTimeRating("Versäumniszeit");
      absenceRating.Current = value;
    }

    /// <summary>
    /// Same lookup as GetAbsence, on the rating for the "Unentschuldigt" subject.
    /// </summary>
    public string GetAbsenceWithoutExcuse(int? selectedClassYear = null, int? selectedTerm = null)
    {
      if (absenceWithoutExcuseRating != null)
      {
        if (selectedClassYear.HasValue && selectedTerm.HasValue)
          return absenceWithoutExcuseRating?.GetValue(selectedClassYear.Value, selectedTerm.Value) ?? "0";
        return absenceWithoutExcuseRating?.Current ?? "0";
      }
      absenceWithoutExcuseRating = GetOrAddTimeRating("Unentschuldigt");
      return absenceWithoutExcuseRating.Current;
    }

    public void SetAbsenceWithoutExcuse(string value)
    {
      if (absenceWithoutExcuseRating == null)
        absenceWithoutExcuseRating = GetOrAddTimeRating("Unentschuldigt");
      absenceWithoutExcuseRating.Current = value;
    }

    /// <summary>
    /// Same lookup as GetAbsence, on the rating for the "Verspätung" subject.
    /// </summary>
    public string GetDelay(int? selectedClassYear = null, int? selectedTerm = null)
    {
      if (delayRating != null)
      {
        if (selectedClassYear.HasValue && selectedTerm.HasValue)
          return delayRating?.GetValue(selectedClassYear.Value, selectedTerm.Value) ?? "0";
        return delayRating?.Current ?? "0";
      }
      delayRating = GetOrAddTimeRating("Verspätung");
      return delayRating.Current;
    }

    public void SetDelay(string value)
    {
      if (delayRating == null)
        delayRating = GetOrAddTimeRating("Verspätung");
      delayRating.Current = value;
    }

    /// <summary>
    /// SetHistory selects the class year and term on the rating before History is read. Both
    /// branches therefore call it first, and the cached rating is reused when present.
    /// </summary>
    public string GetAbsenceHistory(int historyYear, int historyTerm)
    {
      if (absenceRating != null)
      {
        absenceRating.SetHistory(historyYear, historyTerm);
        return absenceRating.History;
      }
      absenceRating = GetOrAddTimeRating("Versäumniszeit");
      absenceRating.SetHistory(historyYear, historyTerm);
      return absenceRating.History;
    }

    /// <summary>
    /// The slot is selected with SetHistory before History is assigned, so the value lands in the
    /// given class year and term.
    /// </summary>
    public void SetAbsenceHistory(int historyYear, int historyTerm, string value)
    {
      if (absenceRating == null)
        absenceRating = GetOrAddTimeRating("Versäumniszeit");
      absenceRating.SetHistory(historyYear, historyTerm);
      absenceRating.History = value;
    }

    public string GetAbsenceWithoutExcuseHistory(int historyYear, int historyTerm)
    {
      if (absenceWithoutExcuseRating != null)
      {
        absenceWithoutExcuseRating.SetHistory(historyYear, historyTerm);
        return absenceWithoutExcuseRating.History;
      }
      absenceWithoutExcuseRating = GetOrAddTimeRating("Unentschuldigt");
      absenceWithoutExcuseRating.SetHistory(historyYear, historyTerm);
      return absenceWithoutExcuseRating.History;
    }

    public void SetAbsenceWithoutExcuseHistory(int historyYear, int historyTerm, string value)
    {
      if (absenceWithoutExcuseRating == null)
        absenceWithoutExcuseRating = GetOrAddTimeRating("Unentschuldigt");
      absenceWithoutExcuseRating.SetHistory(historyYear, historyTerm);
      absenceWithoutExcuseRating.History = value;
    }

    /// <summary>
    /// Finds a subject by exact title in Subject.Repository or creates one. A created subject is
    /// graded, not editable, given position 8888 and saved immediately.
    /// </summary>
    private Subject GetOrAddTimeSubject(string timeSubjectTitle)
    {
      Subject subject = Subject.Repository.FirstOrDefault(s => s.Title == timeSubjectTitle);
      if (subject == null)
      {
        subject = Subject.CreateNew(true);
        subject.Title = timeSubjectTitle;
        subject.IsGrade = true;
        subject.IsEditable = false;
        subject.Position = 8888;
        subject.Save();
      }
      return subject;
    }

    /// <summary>
    /// Looks for an existing rating in this student's Ratings list by subject title first. Only
    /// when none is found does it fetch or create the subject, create a rating, seed it, save it
    /// and append it to Ratings. Later calls for the same title then find it in the list.
    /// </summary>
    private Rating GetOrAddTimeRating(string timeSubjectTitle)
    {
      Rating rating = Ratings.FirstOrDefault(r => r.Subject.Title == timeSubjectTitle);
      if (rating != null)
        return rating;
      Subject orAddTimeSubject = GetOrAddTimeSubject(timeSubjectTitle);
      rating = Rating.CreateNew(this, orAddTimeSubject, true);
      // Picks the legacy decimal that matches the title. "Unentschuldigt" maps to
      // AbsenceWithoutExcuse, "Verspätung" to Delay, and any other title to Absence.
      decimal? legacyValue = timeSubjectTitle == "Unentschuldigt" ? AbsenceWithoutExcuse : timeSubjectTitle == "Verspätung" ? Delay : Absence;
      // A missing legacy value becomes an empty string. When Program.IsInteger reports the value
      // integral it is formatted without decimals (3.0 gives "3"). Otherwise the default ToString
      // is used, so 2.5 gives "2.5" or "2,5" depending on the current culture.
      rating.Current = legacyValue.HasValue ? (Program.IsInteger(legacyValue.Value) ? legacyValue.Value.ToString("F0") : legacyValue.Value.ToString()) : string.Empty;
      rating.Save();
      Ratings.Add(rating);
      return rating;
    }

    [NotNull]
    public string Description
    {
      // An assigned description wins. Otherwise the text is "LastName, FirstName", with null parts
      // treated as empty: a null last name and a first name X give ", X". The getter therefore
      // never returns null.
      get => description ?? (LastName ?? string.Empty) + ", " + (FirstName ?? string.Empty);
      set => description = value;
    }

    [Alias("Durchschnitt")]
    public decimal Average
    {
      // Plain mean over ratings whose subject is graded and visible for the class year. A rating
      // whose Current text GradeToColorConverter cannot turn into a grade is skipped. Example:
      // grades 2 and 3, plus one unparsable entry, give 2.5. It returns 0 when no class, class
      // name or class year is set.
      get
      {
        if (SchoolClass == null || SchoolClass.ClassName == null || !SchoolClass.ClassYear.HasValue)
          return 0.0M;
        int classYear = SchoolClass.GetClassYear();
        var source = Ratings.Where(r => r.Subject.IsGrade.GetValueOrDefault() && r.Subject.GetVisibility(classYear, this));
        var num1 = 0.0M;
        var num2 = 0.0M;
        foreach (Rating rating in source)
        {
          decimal? grade = GradeToColorConverter.GetGrade(rating.Current);
          if (grade.HasValue)
          {
            num1 += grade.Value;
            num2 += 1.0M;
          }
        }
        // When no grade was counted, num2 is 0 and is returned as the result, which avoids
        // dividing by zero.
        return num2 != 0.0M ? num1 / num2 : num2;
      }
    }

    [Alias("Durchschnitt Gewichtet")]
    public decimal WeightedAverage
    {
      // Like Average, but each grade is multiplied by its subject's weight. A null weight counts
      // as 1, and ratings with a weight of 0 or less are left out. Example: grade 1 with weight 2
      // and grade 4 with weight 1 give (2 + 4) / 3 = 2.
      get
      {
        if (SchoolClass == null || SchoolClass.ClassName == null || !SchoolClass.ClassYear.HasValue)
          return 0.0M;
        int classYear = SchoolClass.GetClassYear();
        var source = Ratings.Where(r => r.Subject.IsGrade.GetValueOrDefault() && r.Subject.GetVisibility(classYear, this));
        var num1 = 0.0M;
        var num2 = 0.0M;
        foreach (Rating rating in source)
        {
          decimal? grade = GradeToColorConverter.GetGrade(rating.Current);
          decimal num3 = rating.Subject.Weight.GetValueOrDefault(1.0M);
          if (num3 > 0.0M && grade.HasValue)
          {
            num1 += grade.Value * num3;
            num2 += num3;
          }
        }
        return num2 != 0.0M ? num1 / num2 : num2;
      }
    }

    /// <summary>
    /// True only for a non-null array with at least one byte. CorrectNullValues stores an empty
    /// array, which counts as no image.
    /// </summary>
    public bool HasImage => picture != null && picture.Length != 0;

    public static void LoadRepository() => DataAccessManager.Provider.LoadRepository<Student>();

    /// <summary>
    /// Throws ArgumentNullException for a null class. With correctNullValues set, every field is
    /// filled with empty strings, today's dates and zeros. The student is not saved or added to the
    /// repository until Save is called.
    /// </summary>
    [NotNull]
    public static Student CreateNew(
      [NotNull] SchoolClass schoolClass,
      bool correctNullValues = false)
    {
      Release.Validate<ArgumentNullException>(schoolClass != null, null);
      var student = new Student(schoolClass);
      if (correctNullValues)
        CorrectNullValues(student);
      return student;
    }

    /// <summary>
    /// Appends one new rating for every subject currently in Subject.Repository, saving each one
    /// when autoSave is set. Existing entries in Ratings are not checked, so calling this twice
    /// adds a second rating per subject.
    /// </summary>
    public void CreateRatings(bool autoSave)
    {
      // The connection is opened only if it was closed, and the finally block closes it only in
      // that case. A caller that already holds an open connection keeps it open.
      var num = !DataAccessManager.Provider.IsConnectionOpen ? 1 : 0;
      try
      {
        if (num != 0)
          DataAccessManager.Provider.OpenConnection(true);
        foreach (Subject subject in Subject.Repository)
        {
          Rating rating = Rating.CreateNew(this, subject, true);
          if (autoSave)
            rating.Save();
          Ratings.Add(rating);
        }
      }
      finally
      {
        if (num != 0)
          DataAccessManager.Provider.CloseConnection();
      }
    }

    public override string ToString() => Description ?? string.Empty;

    /// <summary>
    /// LastName, FirstName and Gender reject null or empty text, and Birthday rejects null; each
    /// error names the localized property. Whitespace-only names pass this check. All other
    /// properties fall through to the base validation.
    /// </summary>
    public override string ValidatePropertyValue(string propertyName, object propertyValue)
    {
      string localizedName = GetLocalizedName(propertyName);
      if ((propertyName == "LastName" || propertyName == "FirstName" || propertyName == "Gender") && string.IsNullOrEmpty((string) propertyValue))
        return string.Format(Strings.ValueMustNotBeEmpty, localizedName);
      if (propertyName == "Birthday" && propertyValue == null)
        return string.Format(Strings.ValueMustNotBeEmpty, localizedName);
      return base.ValidatePropertyValue(propertyName, propertyValue);
    }

    /// <summary>
    /// Throws InvalidOperationException on a deleted student. After reading the row, a student is
    /// added to the repository only the first time it is loaded, so reloading does not add it
    /// twice. The flags are then reset so the freshly read state counts as saved.
    /// </summary>
    public override void Load([NotNull] IDataReader reader)
    {
      if (IsDeleted)
        throw new InvalidOperationException();
      LoadFromDataReader(reader);
      if (!IsLoaded)
      {
        repository.Add(this);
        IsLoaded = true;
      }
      IsNew = false;
      HasChanged = false;
      // Converts the legacy inclusion flag: a stored true becomes the Inclusion tag, the flag is
      // cleared and the record is saved. Loading can therefore write back to the data store, once
      // per student that still has the flag set.
      if (!IsInclusion.GetValueOrDefault())
        return;
      SetTag(Tag.Inclusion);
      IsInclusion = false;
      Save();
    }

    /// <summary>
    /// Writes to the provider only when the record is new or changed, and adds new records to the
    /// repository after the write. IsDeleted is cleared, so saving a deleted student inserts it
    /// again as new.
    /// </summary>
    public override void Save()
    {
      var isClosingNecessary = !DataAccessManager.Provider.IsConnectionOpen ? 1 : 0;
      try
      {
        if (isClosingNecessary != 0)
          DataAccessManager.Provider.OpenConnection(true);
        if (HasChanged || IsNew)
        {
          DataAccessManager.Provider.SaveBusinessObject(this);
          HasChanged = false;
        }
        if (IsNew)
        {
          repository.Add(this);
          IsNew = false;
        }
        IsDeleted = false;
      }
      finally
      {
        if (isClosingNecessary != 0)
          DataAccessManager.Provider.CloseConnection();
      }
    }

    /// <summary>
    /// A second call does nothing. Ratings are collected into a separate list before any is
    /// removed, so the repository being filtered is not changed while it is enumerated.
    /// </summary>
    public override void Delete()
    {
      if (IsDeleted)
        return;
      var num = !DataAccessManager.Provider.IsConnectionOpen ? 1 : 0;
      try
      {
        if (num != 0)
          DataAccessManager.Provider.OpenConnection(true);
        var list = new List<Rating>(Rating.Repository.Where(r => r.Student == this));
        // When the provider supports cascading deletes, ratings are only removed from memory and
        // the database deletes their rows along with the student. Otherwise each rating is deleted
        // explicitly first.
        if (DataAccessManager.Provider.CanDeleteCascade)
        {
          list.ForEach(r => r.Remove());
        }
        else
        {
          list.ForEach(r => r.Delete());
        }
        Ratings.Clear();
        // A never-saved student has no row to delete and was never added to the repository, so
        // only the rating and file cleanup apply.
        if (!IsNew)
        {
          DataAccessManager.Provider.DeleteBusinessObject(this);
          repository.RemoveReference(this);
        }
        DeleteFiles();
      }
      finally
      {
        if (num != 0)
          DataAccessManager.Provider.CloseConnection();
      }
      // IsNew is set together with IsDeleted, so a later Save runs the insert path instead of
      // updating a deleted row.
      IsNew = true;
      IsDeleted = true;
      HasChanged = false;
    }

    /// <summary>
    /// Deletes the student's documentation, transition, attachment (both formats) and record files,
    /// named by Id under Folder.DynamicData. Each deletion has its own try block, so an IOException
    /// on one file is logged and the rest still run. Exceptions other than IOException are not
    /// caught.
    /// </summary>
    public void DeleteFiles()
    {
      var path = Path.Combine(Folder.DynamicData, "Documentations\\" + Id + ".ttgdoc");
      if (File.Exists(path))
      {
        try
        {
          File.Delete(path);
        }
        catch (IOException ex)
        {
          Event.LogException(ex, true);
        }
      }
      var str1 = Path.Combine(Folder.DynamicData, "Transitions\\" + Id + ".ttgt");
      if (File.Exists(str1))
      {
        try
        {
          File.Delete(str1);
        }
        catch (IOException ex)
        {
          Event.LogException(ex, true);
        }
      }
      var str2 = Path.Combine(Folder.DynamicData, "Attachments\\" + Id + ".ttga");
      if (File.Exists(str2))
      {
        try
        {
          File.Delete(str2);
        }
        catch (IOException ex)
        {
          Event.LogException(ex, true);
        }
      }
      var str3 = Path.Combine(Folder.DynamicData, "Attachments\\" + Id + ".ttgav2");
      if (File.Exists(str3))
      {
        try
        {
          File.Delete(str3);
        }
        catch (IOException ex)
        {
          Event.LogException(ex, true);
        }
      }
      var str4 = Path.Combine(Folder.DynamicData, "Records\\" + Id + ".ttgrec");
      if (File.Exists(str4))
      {
        try
        {
          File.Delete(str4);
        }
        catch (IOException ex)
        {
          Event.LogException(ex, true);
        }
      }
      // Checked report files match by name prefix, using Id in "N" format (32 hex digits without
      // hyphens), not the default form used for the paths above. Directory.GetFiles throws if that
      // folder is missing.
      foreach (string file in ((IEnumerable<string>) Directory.GetFiles(Folder.DynamicCheckedReports, "*.ttgrep")).Where(f => Path.GetFileName(f).StartsWith(Id.ToString(
          "N"))))
      {
        try
        {
          File.Delete(file);
        }
        catch (IOException ex)
        {
          Event.LogException(ex, true);
        }
      }
    }

    /// <summary>
    /// Detaches the student in memory only. Its ratings are removed through Rating.Remove and the
    /// student is dropped from the repository, but nothing is deleted from the data provider. Only
    /// the documentation file and checked reports are deleted from disk; the other files that
    /// DeleteFiles handles stay.
    /// </summary>
    public void Remove()
    {
      foreach (Rating rating in new List<Rating>(Rating.Repository.Where(r => r.Student == this)))
        rating.Remove();
      repository.RemoveReference(this);
      var str = Path.Combine(Folder.DynamicData, "Documentations\\" + Id + ".ttgdoc");
      if (File.Exists(str))
      {
        try
        {
          File.Delete(str);
        }
        catch (IOException ex)
        {
          Event.LogException(ex, true);
        }
      }
      foreach (string file in ((IEnumerable<string>) Directory.GetFiles(Folder.DynamicCheckedReports, "*.ttgrep")).Where(f => Path.GetFileName(f).StartsWith(Id.ToString(
          "N"))))
      {
        try
        {
          File.Delete(file);
        }
        catch (IOException ex)
        {
          Event.LogException(ex, true);
        }
      }
      // HasChanged is left true here, unlike Delete, which clears it.
      IsNew = true;
      IsDeleted = true;
      HasChanged = true;
    }

    /// <summary>
    /// Throws ArgumentNullException for null. It requires the same class, ordinal-equal last name,
    /// first name and gender, and equal birthdays, where two missing birthdays also match. Because
    /// only the date is stored, birthdays compare by day.
    /// </summary>
    public bool IsDuplicateOf(Student student)
    {
      Release.Validate<ArgumentNullException>(student != null, null);
      if (!SchoolClass.Equals(student.SchoolClass) || !(LastName == student.LastName) || !(FirstName == student.FirstName) || !(Gender == student.Gender))
        return false;
      DateTime? birthday = Birthday;
      DateTime? nullable = student.Birthday;
      if (birthday.HasValue != nullable.HasValue)
        return false;
      return !birthday.HasValue || birthday.GetValueOrDefault() == nullable.GetValueOrDefault();
    }

    public override bool Equals(object student) => student is Student && Equals((Student) student);

    /// <summary>
    /// Read as (same reference or different Id) ? IsDuplicateOf : true. Two separate objects with
    /// the same Id are equal outright. With different Ids, or for the same object, equality falls
    /// back to the class, name, gender and birthday comparison.
    /// </summary>
    public bool Equals(Student student)
    {
      if (student == null)
        return false;
      return object.ReferenceEquals(this, student) || !Id.Equals(student.Id) ? IsDuplicateOf(student) : true;
    }

    public override int GetHashCode()
    {
        // Equal students may share only the Id or only class, names, gender and birthday, so no field is common to all equal pairs.
        return 0;
    }

    /// <summary>
    /// Works on every rating for this student in Rating.Repository, not on the Ratings list. It
    /// blanks class years 0 through 13 in terms 1 and 2, which is 28 slots per rating. Nothing is
    /// saved here.
    /// </summary>
    public void ClearRatings()
    {
      foreach (Rating rating in Rating.Repository.Where(r => r.Student == this))
      {
        for (var classYear = 0; classYear <= 13; ++classYear)
        {
          for (var term = 1; term <= 2; ++term)
            rating.SetValue(classYear, term, string.Empty);
        }
      }
    }

    public override void CorrectNullValues() => CorrectNullValues(this);

    /// <summary>
    /// Assigns through the setters, so each changed field raises its notifications. Text fields
    /// become empty, date fields become today (ConsultationTime gets the current time), legacy
    /// attendance values become 0 and the picture an empty array. Throws ArgumentNullException for
    /// null.
    /// </summary>
    public static void CorrectNullValues(Student student)
    {
      Release.Validate<ArgumentNullException>(student != null, null);
      student.Tags = string.Empty;
      student.LastName = string.Empty;
      student.FirstName = string.Empty;
      student.ProperName = string.Empty;
      student.Gender = string.Empty;
      student.Birthday = MyDateTime.Today;
      student.Birthplace = string.Empty;
      student.Nationality = string.Empty;
      student.Denomination = string.Empty;
      student.Street = string.Empty;
      student.ZipCode = string.Empty;
      student.Place = string.Empty;
      student.Telephone = string.Empty;
      student.Cell = string.Empty;
      student.Email = string.Empty;
      student.Note = string.Empty;
      student.Picture = new byte[0];
      student.IsInclusion = false;
      student.IntroductionYear = string.Empty;
      student.Trend = string.Empty;
      student.Request = string.Empty;
      student.ConsultationDate = MyDateTime.Today;
      student.ConsultationTime = MyDateTime.Now;
      student.RegistrationDate = MyDateTime.Today;
      student.Recommendation = string.Empty;
      student.Decision = string.Empty;
      student.TargetSchool = string.Empty;
      student.Reason = string.Empty;
      student.ParentName = string.Empty;
      student.ParentAddress = string.Empty;
      student.ParentTelephone = string.Empty;
      student.ParentHandy = string.Empty;
      student.ParentEmail = string.Empty;
      student.PrimaryContactTitle = string.Empty;
      student.PrimaryContactTitleExtended = string.Empty;
      student.PrimaryContactLastName = string.Empty;
      student.PrimaryContactFirstName = string.Empty;
      student.PrimaryContactAddress = string.Empty;
      student.PrimaryContactTelephone = string.Empty;
      student.PrimaryContactHandy = string.Empty;
      student.PrimaryContactEmail = string.Empty;
      student.SecondaryContactTitle = string.Empty;
      student.SecondaryContactTitleExtended = string.Empty;
      student.SecondaryContactLastName = string.Empty;
      student.SecondaryContactFirstName = string.Empty;
      student.SecondaryContactAddress = string.Empty;
      student.SecondaryContactTelephone = string.Empty;
      student.SecondaryContactHandy = string.Empty;
      student.SecondaryContactEmail = string.Empty;
      student.IsSharedAddress = true;
      student.ContactName = string.Empty;
      student.ContactTelephone = string.Empty;
      student.ContactHandy = string.Empty;
      student.Absence = 0.0M;
      student.AbsenceWithoutExcuse = 0.0M;
      student.Delay = 0.0M;
      student.ReleaseDate = MyDateTime.Today;
      student.ExitDate = MyDateTime.Today;
    }

    /// <summary>
    /// Expects IntroductionYear as two slash-separated integers, taking the first as the enrollment
    /// year; the second only has to parse. Enrollment is counted from August 1 of that year, and
    /// the full years elapsed plus one are returned. Any other format gives 0.
    /// </summary>
    public int GetVisitedYears()
    {
      int result = 0;
      if (IntroductionYear == null)
        return result;
      int result1;
      int result2;
      string[] strArray = IntroductionYear.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
      if (strArray.Length == 2 && int.TryParse(strArray[1].Trim(), out result1) && int.TryParse(strArray[0].Trim(), out result2))
      {
        try
        {
          // An out-of-range year, or an enrollment date after today (a negative span), throws
          // inside this block. The catch turns that into a result of 0.
          DateTime schoolEnrollment = new DateTime(result2, 8, 1);
          result = GetYearsFromTimeSpan(MyDateTime.Today, schoolEnrollment) + 1;
        }
        catch (Exception)
        {
          return result;
        }
      }
      return result;
    }

    /// <summary>
    /// Adds the elapsed time to year 1, day 1, and reads back the year minus one, which counts
    /// whole years passed. Example: three years and two months after enrollment lands in year 4,
    /// giving 3; GetVisitedYears then returns 4.
    /// </summary>
    private static int GetYearsFromTimeSpan(DateTime today, DateTime schoolEnrollment)
    {
      DateTime minValue = DateTime.MinValue;
      TimeSpan timeSpan = today - schoolEnrollment;
      return minValue.Add(timeSpan).Year - 1;
    }

    /// <summary>
    /// Weighted mean for a given class year, using the same filter and weighting rules as
    /// WeightedAverage but with no SchoolClass check. With isHistory, each rating first selects the
    /// class year and term through SetHistory, and its History text replaces Current. The result is
    /// 0 when nothing counts.
    /// </summary>
    public decimal GetWeightedAverage(int classYear, int term, bool isHistory = false)
    {
      var source = Ratings.Where(r => r.Subject.IsGrade.GetValueOrDefault() && r.Subject.GetVisibility(classYear, this));
      var num1 = 0.0M;
      var num2 = 0.0M;
      foreach (Rating rating in source)
      {
        if (isHistory)
          rating.SetHistory(classYear, term);
        decimal? grade = GradeToColorConverter.GetGrade(isHistory ? rating.History : rating.Current);
        decimal num3 = rating.Subject.Weight.GetValueOrDefault(1.0M);
        if (num3 > 0.0M && grade.HasValue)
        {
          num1 += grade.Value * num3;
          num2 += num3;
        }
      }
      return num2 != 0.0M ? num1 / num2 : num2;
    }

    /// <summary>
    /// Starts from Description and lets Preview.CleanStringForIo rewrite it in place into a name
    /// usable for files.
    /// </summary>
    public string GetFileName()
    {
      string fileName = Description ?? string.Empty;
      Preview.CleanStringForIo(ref fileName);
      return fileName;
    }

    /// <summary>
    /// Filters the shared repository by the class reference held in the private field. Students
    /// that are not yet saved are not in the repository and do not appear.
    /// </summary>
    public static IEnumerable<Student> OfSchoolClass(SchoolClass schoolClassFilter) => Repository.Where(s => s.schoolClass == schoolClassFilter);

    public bool IsInSchoolClass(SchoolClass schoolClass) => this.schoolClass == schoolClass;

    /// <summary>
    /// Lowercase hex, two characters per byte, so a 32-byte SHA-256 digest gives 64 characters.
    /// </summary>
    public string GetSha256()
    {
      byte[] rawSha256 = GetRawSha256();
      return string.Join(string.Empty, rawSha256.Select(b => b.ToString("x2")));
    }

    /// <summary>
    /// Hashes the UTF-8 bytes of the current license's school number (empty without a license),
    /// followed by last name, first name, gender and birthday as dd.MM.yyyy, with no separators. A
    /// null birthday formats as empty text. The result changes whenever any of these fields
    /// changes.
    /// </summary>
    public byte[] GetRawSha256()
    {
      var stringBuilder = new StringBuilder();
      stringBuilder.Append((Registration.GetCurrentLicense()?.SchoolNumber ?? string.Empty));
      stringBuilder.Append(LastName);
      stringBuilder.Append(FirstName);
      stringBuilder.Append(Gender);
      stringBuilder.Append(string.Format("{0:dd.MM.yyyy}", Birthday));
      return Gizmo.Security.Crypto.Sha.Generate256(Encoding.UTF8.GetBytes(stringBuilder.ToString()));
    }
  }
}
