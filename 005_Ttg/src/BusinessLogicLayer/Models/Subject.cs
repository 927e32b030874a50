/*
 * Holds subjects as persisted business objects, keeping every loaded or saved instance in a
 * private static repository that callers reach only through the read-only Repository wrapper.
 * Load, Save, Delete and Remove keep that in-memory set and the IsNew, IsDeleted and HasChanged
 * flags in step with the data provider, opening a connection only when none is open yet. Deleting
 * or removing a subject first takes out every Rating that points to it. Validation checks titles
 * and abbreviations against all other instances in Repository. GetVisibility decides from student
 * tags, school-form tags and fourteen per-year flags whether a subject applies.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Jalbebex.Ttg.DataAccessLayer;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.Security;
using Jalbebex.Ttg.Text.Resources;
using Jalbebex.Ttg.ViewModels;

namespace Jalbebex.Ttg.BusinessLogicLayer.Models
{
    /// <summary>
    /// Specifies unique values. For example:
    /// Math is unique, but Math Advanced or Math Basic are not.
    /// </summary>
    [BusinessObject("Subjects")]
    public class Subject : BusinessObject, IEquatable<Subject>
    {
        /// <summary>
        /// Contains all instances that have been loaded in memory.
        /// </summary>
        static readonly Repository<Subject> Subjects = new Repository<Subject>();

        /// <summary>
        /// The read-only wrapper is built once over the private Subjects list, so anything added to
        /// Subjects through Load or Save shows up in Repository.
        /// </summary>
        static Subject()
        {
            Repository = new ReadOnlyRepository<Subject>(Subjects);
        }

        [NotNull]
        public static ReadOnlyRepository<Subject> Repository { get; private set; }

        /// <summary>
        /// Derived, never persisted: "G" when IsGrade is exactly true, otherwise "J" (also for
        /// null), then "x" and 32 hex digits from the 16 bytes of Id, giving 34 characters.
        /// </summary>
        public string Name
        {
            get { return (IsGrade == true ? "G" : "J") + "x" + ByteArrayToHexString(Id.ToByteArray()); }
        }

        #region Persistent

        string group;

        [Persistent]
        public string Group
        {
            get { return group; }
            set
            {
                if(group != value)
                {
                    group = value;
                    OnPropertyChanged(nameof(Group));
                }
            }
        }

        string title;

        [Persistent]
        public string Title
        {
            get { return title; }
            set
            {
                if(title != value)
                {
                    title = value;

                    // The incoming value is compared before it is normalized, so a value that
                    // differs only by surrounding spaces still counts as a change and raises the
                    // notification.
                    if(title != null)
                    {
                        title = title.Trim();
                        // One Replace pass turns each non-overlapping pair of spaces into one, so
                        // "Math    Plus" with four spaces becomes "Math  Plus" with two, not one.
                        title = title.Replace("  ", " ");
                    }

                    OnPropertyChanged(nameof(Title));
                }
            }
        }

        string abbreviation;

        [Persistent]
        public string Abbreviation
        {
            get { return abbreviation; }
            set
            {
                if(abbreviation != value)
                {
                    abbreviation = value;
                    OnPropertyChanged(nameof(Abbreviation));
                }
            }
        }

        bool? isGrade;

        [Persistent]
        public bool? IsGrade
        {
            get { return isGrade; }
            set
            {
                if(isGrade != value)
                {
                    isGrade = value;
                    OnPropertyChanged(nameof(IsGrade));
                    // Name depends on IsGrade, so its listeners are notified as well.
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        bool? isCoreSubject;

        [Persistent]
        public bool? IsCoreSubject
        {
            get { return isCoreSubject; }
            set { if(isCoreSubject != value) { isCoreSubject = value; OnPropertyChanged(nameof(IsCoreSubject)); } }
        }

        bool? isEditable;

        [Persistent]
        public bool? IsEditable
        {
            get { return isEditable; }
            set { if(isEditable != value) { isEditable = value; OnPropertyChanged(nameof(IsEditable)); } }
        }

        int position;

        [Persistent]
        public int Position
        {
            get { return position; }
            set { if(position != value) { position = value; OnPropertyChanged(nameof(Position)); } }
        }

        /// <summary>
        /// IsVisible0 to IsVisible13 are read only by GetVisibility, where the class year picks one
        /// of them, and null counts as not visible.
        /// </summary>
        bool? isVisible0;

        [Persistent]
        public bool? IsVisible0
        {
            get { return isVisible0; }
            set { if(isVisible0 != value) { isVisible0 = value; OnPropertyChanged(nameof(IsVisible0)); } }
        }

        bool? isVisible1;

        [Persistent]
        public bool? IsVisible1
        {
            get { return isVisible1; }
            set { if(isVisible1 != value) { isVisible1 = value; OnPropertyChanged(nameof(IsVisible1)); } }
        }

        bool? isVisible2;

        [Persistent]
        public bool? IsVisible2
        {
            get { return isVisible2; }
            set { if(isVisible2 != value) { isVisible2 = value; OnPropertyChanged(nameof(IsVisible2)); } }
        }

        bool? isVisible3;

        [Persistent]
        public bool? IsVisible3
        {
            get { return isVisible3; }
            set { if(isVisible3 != value) { isVisible3 = value; OnPropertyChanged(nameof(IsVisible3)); } }
        }

        bool? isVisible4;

        [Persistent]
        public bool? IsVisible4
        {
            get { return isVisible4; }
            set { if(isVisible4 != value) { isVisible4 = value; OnPropertyChanged(nameof(IsVisible4)); } }
        }

        bool? isVisible5;

        [Persistent]
        public bool? IsVisible5
        {
            get { return isVisible5; }
            set { if(isVisible5 != value) { isVisible5 = value; OnPropertyChanged(nameof(IsVisible5)); } }
        }

        bool? isVisible6;

        [Persistent]
        public bool? IsVisible6
        {
            get { return isVisible6; }
            set { if(isVisible6 != value) { isVisible6 = value; OnPropertyChanged(nameof(IsVisible6)); } }
        }

        bool? isVisible7;

        [Persistent]
        public bool? IsVisible7
        {
            get { return isVisible7; }
            set { if(isVisible7 != value) { isVisible7 = value; OnPropertyChanged(nameof(IsVisible7)); } }
        }

        bool? isVisible8;

        [Persistent]
        public bool? IsVisible8
        {
            get { return isVisible8; }
            set { if(isVisible8 != value) { isVisible8 = value; OnPropertyChanged(nameof(IsVisible8)); } }
        }

        bool? isVisible9;

        [Persistent]
        public bool? IsVisible9
        {
            get { return isVisible9; }
            set { if(isVisible9 != value) { isVisible9 = value; OnPropertyChanged(nameof(IsVisible9)); } }
        }

        bool? isVisible10;

        [Persistent]
        public bool? IsVisible10
        {
            get { return isVisible10; }
            set { if(isVisible10 != value) { isVisible10 = value; OnPropertyChanged(nameof(IsVisible10)); } }
        }

        bool? isVisible11;

        [Persistent]
        public bool? IsVisible11
        {
            get { return isVisible11; }
            set { if(isVisible11 != value) { isVisible11 = value; OnPropertyChanged(nameof(IsVisible11)); } }
        }

        bool? isVisible12;

        [Persistent]
        public bool? IsVisible12
        {
            get { return isVisible12; }
            set { if(isVisible12 != value) { isVisible12 = value; OnPropertyChanged(nameof(IsVisible12)); } }
        }

        bool? isVisible13;

        [Persistent]
        public bool? IsVisible13
        {
            get { return isVisible13; }
            set { if(isVisible13 != value) { isVisible13 = value; OnPropertyChanged(nameof(IsVisible13)); } }
        }

        bool? isInclusion;

        /// <summary>
        /// Inclusion is no longer a subject attribute.
        /// This property will only be read for upgrade purposes.
        /// </summary>
        [Persistent]
        [Alias("RIK")]
        public bool? IsInclusion
        {
            get { return isInclusion; }
            // Error is notified too, so a bound error display is refreshed whenever this legacy
            // flag changes.
            set { if(isInclusion != value) { isInclusion = value; OnPropertyChanged(nameof(IsInclusion));  OnPropertyChanged(nameof(Error)); } }
        }

        public bool HasAnyTag
        {
            // Whitespace-only tag text counts as having no tags.
            get { return !string.IsNullOrWhiteSpace(Tags); }
        }

        public bool HasInclusionTag
        {
            get { return IsTagSet(Tag.Inclusion); }
        }
        
        decimal? weight;

        [Persistent]
        public decimal? Weight
        {
            get { return weight; }
            set { if(weight != value) { weight = value; OnPropertyChanged(nameof(Weight)); } }
        }
        #endregion Persistent

        #region Visual State added for use in the Assignment Wizard

        bool isExpanded;

        public bool IsExpanded
        {
            get { return isExpanded; }
            set { if(isExpanded != value) { isExpanded = value; OnPropertyChanged(nameof(IsExpanded)); } }
        }
        #endregion

        /// <summary>
        /// Fills the repository through the provider's data service, which is expected to call Load
        /// on each instance.
        /// </summary>
        public static void LoadRepository()
        {
            ((IBusinessObjectDataService)DataAccessManager.Provider).LoadRepository<Subject>();
        }

        [NotNull]
        public static Subject CreateNew(bool correctNullValues = false)
        {
            Subject instance = new Subject();

            // Without correction every nullable persistent property stays null and Position stays
            // 0.
            if(correctNullValues)
                CorrectNullValues(instance);

            return instance;
        }

        /// <summary>
        /// Each assignment goes through its setter, so a property whose value changes raises its
        /// own notification; IsGrade set to true makes Name start with "G".
        /// </summary>
        public static void CorrectNullValues(Subject subject)
        {
            subject.Tags = string.Empty;
            subject.Group = string.Empty;
            subject.Title = string.Empty;
            subject.Abbreviation = string.Empty;
            subject.IsGrade = true;
            subject.IsCoreSubject = false;
            subject.IsEditable = false;
            subject.Weight = 0.0m;
            subject.IsVisible0 = false;
            subject.IsVisible1 = false;
            subject.IsVisible2 = false;
            subject.IsVisible3 = false;
            subject.IsVisible4 = false;
            subject.IsVisible5 = false;
            subject.IsVisible6 = false;
            subject.IsVisible7 = false;
            subject.IsVisible8 = false;
            subject.IsVisible9 = false;
            subject.IsVisible10 = false;
            subject.IsVisible11 = false;
            subject.IsVisible12 = false;
            subject.IsVisible13 = false;
            subject.IsInclusion = false;
        }

        public override void CorrectNullValues()
        {
            CorrectNullValues(this);
        }

        public override string ToString()
        {
            // The placeholder is shown only when Title is null, not when it is empty.
            return Title ?? "<keine Fachbezeichnung>";
        }

        public override string ValidatePropertyValue(string propertyName, object propertyValue)
        {
            string localizedName = GetLocalizedName(propertyName);

            if(propertyName == nameof(Title))
            {
                // An empty or null title fails first, before the character and uniqueness checks
                // run.
                if(string.IsNullOrEmpty((string)propertyValue))
                    return string.Format(Strings.ValueMustNotBeEmpty, localizedName);

                if(!SubjectAssignmentViewModel.ValidateSubjectTitle((string)propertyValue))
                    return "Die Fachbezeichnung darf, abgesehen von Schräg- und Bindestrich, keine Sonderzeichen enthalten.";

                // Titles are compared case-insensitively, so "math" clashes with an existing
                // "Math"; the instance itself is excluded from the search.
                if(Repository.Any(s => s != this && string.Compare(s.Title, Title, true) == 0))
                    return "Die Fachbezeichnung ist doppelt vergeben.";
            }

            if(propertyName == nameof(Abbreviation))
            {
                // Empty abbreviations are allowed to repeat; any other value must be unique,
                // ignoring case.
                if(Abbreviation != string.Empty && Repository.Any(s => s != this && string.Compare(s.Abbreviation, Abbreviation, true) == 0))
                    return "Die Abkürzung ist doppelt vergeben.";
            }

            // Properties not handled above, and titles or abbreviations that pass, fall through to
            // the base validation.
            return base.ValidatePropertyValue(propertyName, propertyValue);
        }

        public override void Load([NotNull] IDataReader reader)
        {
            // A deleted instance cannot be reloaded; Delete leaves IsDeleted true, so it must not
            // come back through this path.
            if(IsDeleted)
                throw new InvalidOperationException();

            LoadFromDataReader(reader);

            // IsLoaded keeps a reload of the same instance from adding it to Subjects a second
            // time.
            if(!IsLoaded)
            {
                Subjects.Add(this);
                IsLoaded = true;
            }

            // The flags are cleared before the migration below, so any HasChanged that Save sees
            // comes from the migration edits and not from loading.
            IsNew          = false;
            HasChanged     = false;

            // Upgrade step: an old inclusion flag becomes the Inclusion tag and the flag is
            // cleared and saved, so each record is converted only once.
            if(IsInclusion == true)    
            {
                SetTag(Tag.Inclusion);
                IsInclusion = false;
                Save();
            }
        }

        public override void Save()
        {
            // The connection is opened and later closed here only if it was closed on entry, so a
            // caller's open connection or transaction is left alone.
            bool openedByMe = DataAccessManager.Provider.IsConnectionOpen == false;

            try
            {
                if(openedByMe)
                    DataAccessManager.Provider.OpenConnection(true);

                // The update runs before the IsNew check, so a new but changed instance is written
                // through the provider and then added to Subjects.
                if(HasChanged)          // execute Update
                {
                    DataAccessManager.Provider.SaveBusinessObject(this);
                    HasChanged = false;
                }

                if(IsNew)              // execute Insert
                {
                    Subjects.Add(this);
                    IsNew = false;
                }

                // Saving clears IsDeleted, so a previously deleted instance can be brought back by
                // saving it again.
                IsDeleted = false;
            }
            finally
            {
                if(openedByMe)
                    DataAccessManager.Provider.CloseConnection();
            }
        }

        public override void Delete()
        {
            // Repeated deletes return at once and touch neither the provider nor the ratings.
            if(IsDeleted)
                return;

            bool openedByMe = DataAccessManager.Provider.IsConnectionOpen == false;

            try
            {
                if(openedByMe)
                    DataAccessManager.Provider.OpenConnection(true);

                // The matching ratings are copied into a list first, so the loops below do not
                // enumerate Rating.Repository while the calls inside them may change it.
                List<Rating> ratings = new List<Rating>(Rating.Repository.Where(r => r.Subject == this));

                // When the provider reports cascading deletes, ratings are only removed in memory
                // through Remove; otherwise each rating runs its own Delete.
                if(DataAccessManager.Provider.CanDeleteCascade)
                {
                    foreach(Rating rating in ratings)
                        rating.Remove();
                }
                else
                {
                    foreach(Rating rating in ratings)
                        rating.Delete();
                }

                // A new instance never reached the provider, so only the ratings are handled and
                // nothing is deleted or removed from Subjects.
                if(IsNew == false)      // execute Delete
                {
                    DataAccessManager.Provider.DeleteBusinessObject(this);
                    Subjects.RemoveReference(this);
                }
            }
            finally
            {
                if(openedByMe)
                    DataAccessManager.Provider.CloseConnection();
            }

            // These flags are set only after the finally block, so if the provider throws, the
            // instance keeps its previous state.
            IsNew      = true;
            IsDeleted  = true;
            HasChanged = false;
        }

        public bool IsDuplicateOf(Subject subject)
        {
            Release.Validate<ArgumentNullException>(subject != null, null);

            // Titles are compared with ordinal, case-sensitive equality, unlike the
            // case-insensitive check in validation.
            return Title == subject.Title;
        }

        public override bool Equals(object obj)
        {
            return obj is Subject && Equals((Subject)obj);
        }

        public bool Equals(Subject subject)
        {
            if(subject == null)
                return false;

            // Same reference or same Id means equal; otherwise two different subjects are still
            // equal when their titles match exactly.
            if(ReferenceEquals(this, subject) == false &&
                Id.Equals(subject.Id) == false)
            {
                return IsDuplicateOf(subject);
            }

            return true;
        }

        public override int GetHashCode()
        {
            // Equal subjects may share only the Id or only the title, so no field is common to all equal pairs.
            return 0;
        }

        /// <summary>
        /// This method will cause all references to this instance to be deleted before the instance is set to New and Deleted.
        /// </summary>
        public void Remove()
        {
            // Unlike Delete, nothing is sent to the provider: ratings and this instance are
            // dropped only from memory, and HasChanged is left true rather than false.
            List<Rating> ratings = new List<Rating>(Rating.Repository.Where(r => r.Subject == this));

            foreach(Rating rating in ratings)
                rating.Remove();

            Subjects.RemoveReference(this);

            IsNew = true;
            IsDeleted = true;
            HasChanged = true;
        }

        /// <summary>
        /// Returns visibility based on a student's visibility, schoolform or class year.
        /// </summary>
        public bool GetVisibility(int? classYear, Student student = null)
        {
            // Tags other than the school forms HS, RS and GY decide alone: a student tagged "HS"
            // and "X" sees this subject exactly when it carries "X", whatever the class year.
            if(student != null)
            {
                // Subject student visibility - inclusion/special needs attribute
                // this should override the visibility by degree
                string[] studentTags = student.GetAllTags().Where(t => t != "HS" && t != "RS" && t != "GY").ToArray();
                if(studentTags.Length > 0)
                    return studentTags.Any(IsTagSet);
            }

            // Subject School Form visibility - HS/RS/Gy attribute
            if(student != null)
            {
                // Each school-form tag on the student must also be on the subject; a student
                // tagged "RS" with a subject lacking "RS" gets false before the year is checked.
                if(student.IsTagSet("HS") && !IsTagSet("HS")) // Student is a 'HS' student and Subject has no 'HS' tag.
                    return false;

                if(student.IsTagSet("RS") && !IsTagSet("RS")) // Student is a 'RS' student and Subject has no 'RS' tag.
                    return false;

                if(student.IsTagSet("GY") && !IsTagSet("GY")) // Student is a 'Gy' student and Subject has no 'Gy' tag.
                    return false;
            }

            if(classYear != null && classYear.HasValue)
            {
                // The year picks a flag: classYear 7 returns IsVisible7 == true, so a null flag
                // reads as hidden.
                switch(classYear)
                {
                    case 0:
                        return IsVisible0 == true;

                    case 1:
                        return IsVisible1 == true;

                    case 2:
                        return IsVisible2 == true;

                    case 3:
                        return IsVisible3 == true;

                    case 4:
                        return IsVisible4 == true;

                    case 5:
                        return IsVisible5 == true;

                    case 6:
                        return IsVisible6 == true;

                    case 7:
                        return IsVisible7 == true;

                    case 8:
                        return IsVisible8 == true;

                    case 9:
                        return IsVisible9 == true;

                    case 10:
                        return IsVisible10 == true;

                    case 11:
                        return IsVisible11 == true;

                    case 12:
                        return IsVisible12 == true;

                    case 13:
                        return IsVisible13 == true;
                }
            }

            // A null class year, or one outside 0 to 13, is never visible.
            return false;
        }

        /// <summary>
        /// Return a Hex String representing the byte array.
        /// </summary>
        /// <param name="data">Data to convert to string</param>
        /// <returns>Hex string representation of byte data</returns>
        public static string ByteArrayToHexString(byte[] data)
        {
            // Each byte becomes two uppercase hex digits, so {0x0A, 0xFF} gives "0AFF"; a null
            // array throws at data.Length.
            StringBuilder builder = new StringBuilder();

            for(int i = 0; i < data.Length; ++i)
                builder.Append(data[i].ToString("X2"));
            
            return builder.ToString();
        }

        /// <summary>
        /// Returns a hex string of a md5 hash.
        /// </summary>
        /// <param name="text">The plaintext.</param>
        /// <returns>A hex string representing the md5 hash.</returns>
        public static string GetMd5HexString(string text)
        {
            // Uses the same two-digit uppercase format as ByteArrayToHexString.
            byte[] hashBytes = Md5.Generate(text);
            
            StringBuilder builder = new StringBuilder();

            foreach(byte b in hashBytes)
                builder.Append(b.ToString("X2"));
            
            return builder.ToString();
        }

        /// <summary>
        /// Returns a guid of a md5 hash.
        /// </summary>
        /// <param name="text">The plaintext.</param>
        /// <returns>A guid representing the md5 hash.</returns>
        public static Guid GetMd5Guid(string text)
        {
            // The Guid constructor takes the hash bytes as they are and throws ArgumentException
            // unless there are exactly 16 of them.
            return new Guid(Md5.Generate(text));
        }
    }
}
