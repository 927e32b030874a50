/*
 * Backs the student entry form. It copies one Student model into its own bindable properties,
 * tracks edits in HasChanged and validates each value through the model. Values are written back
 * only in Save, which runs when the user switches student through the Student setter, in
 * CreateNew, and in Proceed when the step is left; a failed save keeps the current record bound.
 * Students holds the class's students for previous/next navigation and feeds the autocomplete
 * lists. Commands cover deletion, class change, picture import with resizing, mail, maps, a
 * numbered text module and prefilling the contact blocks.
 */
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Framework;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Models = Jalbebex.Ttg.BusinessLogicLayer.Models;

namespace Jalbebex.Ttg.ViewModels
{
    #region •••••••••••••••••••• STUDENT VIEW MODEL ••••••••••••••••••••••••••••

    /// <summary>
    /// Proceed and CanProceed implement IProceedControl. The other public properties are the
    /// bindable copies of the model's fields, the suggestion lists and the commands.
    /// </summary>
    public sealed class StudentViewModel : ViewModelBase, IProceedControl
    {
        #region Private Fields

        /// <summary>
        /// The model currently bound. Load is the only method that reads it into the fields below,
        /// and Save is the only one that writes them back, so edits leave it untouched until a
        /// save.
        /// </summary>
        private Models.Student student;
        private bool isNew;
        /// <summary>
        /// Set by each editable property's setter on a real change. Cleared by Load, by a
        /// successful Save and by Delete. It decides whether Proceed, CreateNew and the Student
        /// setter must save first.
        /// </summary>
        private bool hasChanged;
        /// <summary>
        /// Written to the model in Save, so a class change made through Move takes effect only once
        /// the record is saved.
        /// </summary>
        private Models.SchoolClass schoolClass;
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
        /// <summary>
        /// After Load or RemovePicture, an empty array rather than null means no picture.
        /// CanRemovePicture relies on the array's length.
        /// </summary>
        private byte[] picture;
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
        private string contactName;
        private string contactTelephone;
        private string contactHandy;
        /// <summary>
        /// Each command field is filled lazily by its property on first access and reused after
        /// that.
        /// </summary>
        private ICommand createNewCommand;
        private ICommand deleteCommand;
        private ICommand gotoPreviousCommand;
        private ICommand gotoNextCommand;
        private ICommand showGoogleMapsCommand;
        private ICommand sendMailCommand;
        private ICommand insertTextModuleCommand;
        private ICommand selectPictureCommand;
        private ICommand removePictureCommand;
        private ICommand moveCommand;
        private ICommand fillPrimaryContactCommand;
        private ICommand fillSecondaryContactCommand;
        /// <summary>
        /// Nullable, but Load turns a null coming from the model into true before showing it.
        /// </summary>
        private bool? isSharedAddress;

        #endregion

        #region Constructors/Destructors

        /// <summary>
        /// Initializes a new instance of the StudentViewModel class.
        /// </summary>
        /// <param name="schoolClass">The student's school class.</param>
        /// <param name="student">The student to load (optional).</param>
        public StudentViewModel([NotNull] Models.SchoolClass schoolClass, Models.Student student = null)
        {
            // Throws ArgumentNullException when no class is passed. This check runs before the
            // wildcard replacement, so null is rejected rather than replaced. The first Student
            // assignment below starts from a null field, so the setter skips saving and only
            // loads. Load then clears the HasChanged flag that the SchoolClass assignment had set.
            Release.Validate<ArgumentNullException>(schoolClass != null);

            // If a Wildcard value is passed, ensure that a valid SchoolClass is provided
            if (schoolClass == Wildcard.AllSchoolClasses)
                schoolClass = student?.SchoolClass ?? Models.SchoolClass.Repository.FirstOrDefault();

            // Store the passed (and validated) SchoolClass
            SchoolClass = schoolClass;

            // Load a dedicated list of students used in the data grid
            Students = new ObservableCollection<Models.Student>(
                Models.Student.Repository.Where(s => s.SchoolClass == SchoolClass).Sort());

            // Reset the student property in order to prevent unnecessary saving attempts
            Student = null;

            // If the passed student is null, bind the new student
            if (student == null)
            {
                #region ////// bind new (blank) student /////////////////////////////////////////////

                // Set the isNew flag
                IsNew = true;

                // Create a new student
                student = Models.Student.CreateNew(SchoolClass, true);

                // Need to ensure all fields that are to be 'mandatory' but empty if no other 
                // valid default can be set (i.e. enforce the user to explicitly specify valid 
                // values that are deemed important) are left empty/null
                student.LastName = null;
                student.FirstName = null;
                student.Gender = null;
                student.Birthday = null;

                // Add the new student to the list of students
                Students.Add(student);

                #endregion //////////////////////////////////////////////////////////////////////////
            }

            // Set the student
            Student = student;

            // Set the wizard primary title and help id
            Title = "Schülereingabe";
            // By now Load has already reset HasChanged, so the freshly opened form counts as
            // unchanged even for a new blank student.
            HelpId = "004";
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Raised only by CreateNew, after the new blank student has been bound. The blank student
        /// made in the constructor does not raise it.
        /// </summary>
        public event EventHandler NewStudentCreated;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the school class.
        /// </summary>
        public Models.SchoolClass SchoolClass
        {
            get { return schoolClass; }

            // Only the constructor and Move change the class. A change marks the record dirty like
            // any edited field.
            private set
            {
                if (schoolClass != value)
                {
                    schoolClass = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(SchoolClass));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        /// <summary>
        /// This setter and the other editable properties below share one pattern. An equal value is
        /// ignored; otherwise the value is stored, the record is marked dirty, and both the
        /// property and Error are raised so bound validation is read again.
        /// </summary>
        public string LastName
        {
            get { return lastName; }
            set
            {
                if (lastName != value)
                {
                    lastName = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(LastName));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        public string FirstName
        {
            get { return firstName; }
            set
            {
                if (firstName != value)
                {
                    firstName = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(FirstName));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        public string ProperName
        {
            get { return properName; }
            set
            {
                if (properName != value)
                {
                    properName = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(ProperName));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        public string Gender
        {
            get { return gender; }
            set
            {
                if (gender != value)
                {
                    gender = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(Gender));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        /// <summary>
        /// Also raises Age, which is computed from this value and has no setter of its own.
        /// </summary>
        public DateTime? Birthday
        {
            get { return birthday; }
            set
            {
                if (birthday != value)
                {
                    birthday = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(Birthday));
                    RaisePropertyChanged(nameof(Age));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        /// <summary>
        /// Counts whole years completed as of MyDateTime.Today, and returns 0 when no birthday is
        /// set.
        /// </summary>
        public int Age
        {
            get
            {
                int age = 0;
                if (Birthday != null)
                {
                    var today = MyDateTime.Today;
                    age = today.Year - Birthday.Value.Year;
                    // The plain year difference overshoots by one while this year's birthday is
                    // still ahead. With a difference of 10 and a birthday later in the year than
                    // today, today minus 10 years is still before the birthday, so 9 is returned.
                    if (Birthday > today.AddYears(-age))
                        age--;
                }
                return age;
            }
        }

        public string Birthplace
        {
            get { return birthplace; }
            set
            {
                if (birthplace != value)
                {
                    birthplace = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(Birthplace));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        public string Nationality
        {
            get { return nationality; }
            set
            {
                if (nationality != value)
                {
                    nationality = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(Nationality));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        public string Denomination
        {
            get { return denomination; }
            set
            {
                if (denomination != value)
                {
                    denomination = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(Denomination));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        public string Street
        {
            get { return street; }
            set
            {
                if (street != value)
                {
                    street = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(Street));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        public string ZipCode
        {
            get { return zipCode; }
            set
            {
                if (zipCode != value)
                {
                    zipCode = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(ZipCode));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        public string Place
        {
            get { return place; }
            set
            {
                if (place != value)
                {
                    place = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(Place));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        public string Telephone
        {
            get { return telephone; }
            set
            {
                if (telephone != value)
                {
                    telephone = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(Telephone));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        public string Cell
        {
            get { return cell; }
            set
            {
                if (cell != value)
                {
                    cell = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(Cell));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        public string Email
        {
            get { return email; }
            set
            {
                if (email != value)
                {
                    email = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(Email));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        public string Note
        {
            get { return note; }
            set
            {
                if (note != value)
                {
                    note = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(Note));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        /// <summary>
        /// Arrays are compared by reference, so assigning a new array counts as a change even when
        /// its bytes are identical.
        /// </summary>
        public byte[] Picture
        {
            get { return picture; }
            set
            {
                if (picture != value)
                {
                    picture = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(Picture));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        public string PrimaryContactTitle
        {
            get { return primaryContactTitle; }
            set
            {
                if (primaryContactTitle != value)
                {
                    primaryContactTitle = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(PrimaryContactTitle));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        public string PrimaryContactTitleExtended
        {
            get { return primaryContactTitleExtended; }
            set
            {
                if (primaryContactTitleExtended != value)
                {
                    primaryContactTitleExtended = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(PrimaryContactTitleExtended));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        public string PrimaryContactLastName
        {
            get { return primaryContactLastName; }
            set
            {
                if (primaryContactLastName != value)
                {
                    primaryContactLastName = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(PrimaryContactLastName));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        public string PrimaryContactFirstName
        {
            get { return primaryContactFirstName; }
            set
            {
                if (primaryContactFirstName != value)
                {
                    primaryContactFirstName = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(PrimaryContactFirstName));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        public string PrimaryContactAddress
        {
            get { return primaryContactAddress; }
            set
            {
                if (primaryContactAddress != value)
                {
                    primaryContactAddress = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(PrimaryContactAddress));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        public string PrimaryContactTelephone
        {
            get { return primaryContactTelephone; }
            set
            {
                if (primaryContactTelephone != value)
                {
                    primaryContactTelephone = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(PrimaryContactTelephone));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        public string PrimaryContactHandy
        {
            get { return primaryContactHandy; }
            set
            {
                if (primaryContactHandy != value)
                {
                    primaryContactHandy = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(PrimaryContactHandy));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        public string PrimaryContactEmail
        {
            get { return primaryContactEmail; }
            set
            {
                if (primaryContactEmail != value)
                {
                    primaryContactEmail = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(PrimaryContactEmail));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        public string SecondaryContactTitle
        {
            get { return secondaryContactTitle; }
            set
            {
                if (secondaryContactTitle != value)
                {
                    secondaryContactTitle = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(SecondaryContactTitle));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        public string SecondaryContactTitleExtended
        {
            get { return secondaryContactTitleExtended; }
            set
            {
                if (secondaryContactTitleExtended != value)
                {
                    secondaryContactTitleExtended = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(SecondaryContactTitleExtended));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        public string SecondaryContactLastName
        {
            get { return secondaryContactLastName; }
            set
            {
                if (secondaryContactLastName != value)
                {
                    secondaryContactLastName = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(SecondaryContactLastName));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        public string SecondaryContactFirstName
        {
            get { return secondaryContactFirstName; }
            set
            {
                if (secondaryContactFirstName != value)
                {
                    secondaryContactFirstName = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(SecondaryContactFirstName));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        public string SecondaryContactAddress
        {
            get { return secondaryContactAddress; }
            set
            {
                if (secondaryContactAddress != value)
                {
                    secondaryContactAddress = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(SecondaryContactAddress));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        public string SecondaryContactTelephone
        {
            get { return secondaryContactTelephone; }
            set
            {
                if (secondaryContactTelephone != value)
                {
                    secondaryContactTelephone = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(SecondaryContactTelephone));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        public string SecondaryContactHandy
        {
            get { return secondaryContactHandy; }
            set
            {
                if (secondaryContactHandy != value)
                {
                    secondaryContactHandy = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(SecondaryContactHandy));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        public string SecondaryContactEmail
        {
            get { return secondaryContactEmail; }
            set
            {
                if (secondaryContactEmail != value)
                {
                    secondaryContactEmail = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(SecondaryContactEmail));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        public bool? IsSharedAddress
        {
            get { return isSharedAddress; }
            set
            {
                if (isSharedAddress != value)
                {
                    isSharedAddress = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(IsSharedAddress));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        public string ContactName
        {
            get { return contactName; }
            set
            {
                if (contactName != value)
                {
                    contactName = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(ContactName));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        public string ContactTelephone
        {
            get { return contactTelephone; }
            set
            {
                if (contactTelephone != value)
                {
                    contactTelephone = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(ContactTelephone));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        public string ContactHandy
        {
            get { return contactHandy; }
            set
            {
                if (contactHandy != value)
                {
                    contactHandy = value;

                    HasChanged = true;
                    RaisePropertyChanged(nameof(ContactHandy));
                    RaisePropertyChanged(nameof(Error));
                }
            }
        }

        /// <summary>
        /// Does not touch HasChanged. It becomes true in the constructor and in CreateNew, and
        /// false after the first successful Save. It gates DeleteCommand.
        /// </summary>
        public bool IsNew
        {
            get { return isNew; }
            private set
            {
                if (isNew != value)
                {
                    isNew = value;
                    RaisePropertyChanged(nameof(IsNew));
                }
            }
        }

        /// <summary>
        /// Always true, so whether the step may be left is decided entirely by Proceed.
        /// </summary>
        public bool CanProceed { get { return true; } }

        #endregion

        #region Public Commands

        /// <summary>
        /// Offers each distinct non-empty place among Students, sorted. The query is deferred, so
        /// each enumeration reflects the collection as it is at that moment.
        /// </summary>
        public IEnumerable<string> ExistingPlaces
        {
            get
            {
                // Grouping on the value and keeping only the keys yields each distinct value once.
                // The only key filtered out is the empty string.
                var places = Students.GroupBy(s => s.Place)
                    .OrderBy(d => d.Key).Where(d => (d.Key != string.Empty))
                    .Select(d => d.Key);

                return places;
            }
        }

        public IEnumerable<string> ExistingZipCodes
        {
            get
            {
                // Built the same way as ExistingPlaces, over the students' zip codes.
                var zipCodes = Students.GroupBy(s => s.ZipCode)
                    .OrderBy(d => d.Key).Where(d => (d.Key != string.Empty))
                    .Select(d => d.Key);

                return zipCodes;
            }
        }

        public IEnumerable<string> ExistingBirthplaces
        {
            get
            {
                // Built the same way as ExistingPlaces, over birthplaces.
                var birthplaces = Students.GroupBy(s => s.Birthplace)
                    .OrderBy(d => d.Key).Where(d => (d.Key != string.Empty))
                    .Select(d => d.Key);

                return birthplaces;
            }
        }

        public IEnumerable<string> ExistingNationalities
        {
            get
            {
                // Built the same way as ExistingPlaces, over nationalities.
                var nationalities = Students.GroupBy(s => s.Nationality)
                    .OrderBy(d => d.Key).Where(d => (d.Key != string.Empty))
                    .Select(d => d.Key);

                return nationalities;
            }
        }

        public IEnumerable<string> ExistingDenominations
        {
            get
            {
                // Built the same way as ExistingPlaces, over denominations.
                var denominations = Students.GroupBy(s => s.Denomination)
                    .OrderBy(d => d.Key).Where(d => (d.Key != string.Empty))
                    .Select(d => d.Key);

                return denominations;
            }
        }

        #region Toolstrip

        public ICommand CreateNewCommand
        {
            get
            {
                // Disabled while Error reports a problem, because CreateNew must save the current
                // record before it can move on.
                if (createNewCommand == null)
                    createNewCommand = new RelayCommand(CreateNew, p => string.IsNullOrEmpty(Error), "Neuer Schüler");
                return createNewCommand;
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                // Only a student that has already been saved can be deleted. The flag is read from
                // the field directly.
                if (deleteCommand == null)
                    deleteCommand = new RelayCommand(Delete, p => !isNew, "Schüler Löschen");
                return deleteCommand;
            }
        }

        public ICommand GotoPreviousCommand
        {
            get
            {
                // Availability is delegated to CanGotoPrevious, which also requires a valid
                // record.
                if (gotoPreviousCommand == null)
                    gotoPreviousCommand = new RelayCommand(p => GotoPrevious(), p => CanGotoPrevious(), "Voriger Schüler");
                return gotoPreviousCommand;
            }
        }

        public ICommand GotoNextCommand
        {
            get
            {
                // Availability is delegated to CanGotoNext, which also requires a valid record.
                if (gotoNextCommand == null)
                    gotoNextCommand = new RelayCommand(p => GotoNext(), p => CanGotoNext(), "Nächster Schüler");
                return gotoNextCommand;
            }
        }

        public ICommand ShowGoogleMapsCommand
        {
            get
            {
                if (showGoogleMapsCommand == null)
                    showGoogleMapsCommand = new RelayCommand(p => ShowGoogleMaps(), null, "Google Maps");
                return showGoogleMapsCommand;
            }
        }

        public ICommand SendMailCommand
        {
            get
            {
                if (sendMailCommand == null)
                    sendMailCommand = new RelayCommand(p => SendMail(), null, "E-Mail verschicken");
                return sendMailCommand;
            }
        }

        public ICommand InsertTextModuleCommand
        {
            get
            {
                // The label names the same module number that InsertTextModule looks up.
                if (insertTextModuleCommand == null)
                    insertTextModuleCommand = new RelayCommand(p => InsertTextModule(), null, "Textbaustein '444' einfügen");
                return insertTextModuleCommand;
            }
        }

        #endregion

        #region Other Buttons

        public ICommand SelectPictureCommand
        {
            get
            {
                if (selectPictureCommand == null)
                    selectPictureCommand = new RelayCommand(SelectPicture);
                return selectPictureCommand;
            }
        }

        public ICommand RemovePictureCommand
        {
            get
            {
                // Availability follows CanRemovePicture, so the button is off while no picture
                // bytes are held.
                if (removePictureCommand == null)
                    removePictureCommand = new RelayCommand(RemovePicture, CanRemovePicture);
                return removePictureCommand;
            }
        }

        public ICommand MoveCommand
        {
            get
            {
                // Availability follows CanMove, so the command is off when no other class exists.
                if (moveCommand == null)
                    moveCommand = new RelayCommand(Move, CanMove, "Klassenwechsel");
                return moveCommand;
            }
        }

        public ICommand FillPrimaryContactCommand
        {
            get
            {
                if (fillPrimaryContactCommand == null)
                    fillPrimaryContactCommand = new RelayCommand(FillPrimaryContact);
                return fillPrimaryContactCommand;
            }
        }

        public ICommand FillSecondaryContactCommand
        {
            get
            {
                if (fillSecondaryContactCommand == null)
                    fillSecondaryContactCommand = new RelayCommand(FillSecondaryContact);
                return fillSecondaryContactCommand;
            }
        }

        #endregion

        #endregion

        #region Private Properties

        /// <summary>
        /// Filled in the constructor with the students whose class matches SchoolClass, sorted, and
        /// extended by each blank student that is created. Navigation order and the suggestion
        /// lists both come from this collection.
        /// </summary>
        public ObservableCollection<Models.Student> Students { get; private set; }

        /// <summary>
        /// Gets or sets the student.
        /// </summary>
        [NotNull]
        public Models.Student Student
        {
            get
            {
                return student;
            }

            set
            {
                // Equal values are ignored, so selecting the bound student again neither saves nor
                // reloads.
                if (student != value)
                {
                    // If changes are pending, attempt to save them; on failure, prevent this method from being left 
                    if (student != null && HasChanged && !Save())
                    {
                        // Raising the notification without changing the field makes bound
                        // controls, such as a grid selection, read the old student back. This
                        // undoes the user's switch after a failed save.
                        RaisePropertyChanged(nameof(Student));
                        return;
                    }

                    // Update the student
                    student = value;
                    RaisePropertyChanged(nameof(Student));

                    // Use the new student and all available students to build lists of pointers
                    // to distinctly entered field values that can then be offered as automatic
                    // value completion/entry helpers for other fields (only for populated fields,
                    // i.e. skip empty strings) 
                    if (student != null)
                    {
                        // Notify UI that the lists have changed
                        RaisePropertyChanged(nameof(ExistingBirthplaces));
                        // The suggestion lists are re-read only when a real student is bound.
                        RaisePropertyChanged(nameof(ExistingDenominations));
                        RaisePropertyChanged(nameof(ExistingNationalities));
                        RaisePropertyChanged(nameof(ExistingZipCodes));
                        RaisePropertyChanged(nameof(ExistingPlaces));
                    }

                    // Update the active database so that the image converter can access the appropriate 'pic' table
                    Data.Active.SetStudent(student);

                    // Load the student
                    Load();
                }
            }
        }

        #endregion

        #region Public Shell Properties

        /// <summary>
        /// Gets a value telling that changes have taken place.
        /// </summary>
        public bool HasChanged
        {
            get
            {
                return hasChanged;
            }

            // Only this class sets the flag. Outside code can read it, but it is cleared only
            // through Load, Save or Delete.
            private set
            {
                if (hasChanged != value)
                {
                    hasChanged = value;
                    RaisePropertyChanged(nameof(HasChanged));
                }
            }
        }

        /// <summary>
        /// Proceeds to the next step.
        /// </summary>
        /// <returns>True on success; otherwise false.</returns>
        public bool Proceed()
        {
            // If changes have been made, save the changes
            if (HasChanged)
            {
                // If the last observed state is still valid, save the changes
                if (string.IsNullOrEmpty(Error))
                {
                    // Returns Save's result, which is false for a duplicate record, so the user
                    // stays on this step.
                    return Save();
                }
                // If the last observed state is invalid, prompt for missing information
                else
                {
                    // Ask whether to discard the changes or return to the student view model class
                    if (!Dialog.ShowQuestion("Möchten Sie die Änderungen an diesem Schüler wirklich verwerfen?", "Die Änderungen an diesem Schüler können nicht gespeichert werden, da mindestens ein (markiertes) Pflichtfeld nicht gefüllt ist.", "Verwerfen", "Nicht verwerfen", false))
                    {
                        // Returning false to the shell, the user will be taken back to the last critical item
                        return false;
                    }
                }
            }
            // Reached when nothing changed or when the user chose to discard. Discarding needs no
            // rollback, because the edits live only in this view model and the model was never
            // written.
            return true;
        }

        public override string ToString()
        {
            // Uses the bound model's own text rather than the edited fields.
            return Student.ToString();
        }

        #endregion

        #region Private Methods

        protected override string ValidateProperty(string propertyName)
        {
            // Reflection finds the public property by name on the runtime type, and its current
            // value is read.
            var property = this.GetType().GetProperty(propertyName);
            if(property != null)
            {
                var value = property.GetValue(this, null);
                // The value is validated by the model under the same property name. A view model
                // property therefore has to be named like its model counterpart for the model's
                // rule to apply.
                return Student.ValidatePropertyValue(propertyName, value);
            }
            // Names without a public property on this type fall back to the base validation.
            return base.ValidateProperty(propertyName);
        }
        
        /// <summary>
        /// Each assignment goes through its setter, so it raises change and Error notifications and
        /// sets HasChanged. That is why the flag is cleared at the end.
        /// </summary>
        private void Load()
        {
            // LastName, FirstName, Gender and Birthday are copied without a default, so a missing
            // mandatory value stays null and fails validation. The other text fields are turned
            // into empty strings.
            LastName = Student.LastName;
            FirstName = Student.FirstName;
            ProperName = Student.ProperName ?? string.Empty;
            Gender = Student.Gender;
            Birthday = Student.Birthday;
            Birthplace = Student.Birthplace ?? string.Empty;
            Nationality = Student.Nationality ?? string.Empty;
            Denomination = Student.Denomination ?? string.Empty;
            Street = Student.Street ?? string.Empty;
            ZipCode = Student.ZipCode ?? string.Empty;
            Place = Student.Place ?? string.Empty;
            Telephone = Student.Telephone ?? string.Empty;
            Cell = Student.Cell ?? string.Empty;
            Email = Student.Email ?? string.Empty;
            Note = Student.Note ?? string.Empty;
            // A missing picture becomes an empty array, the same convention RemovePicture uses.
            Picture = Student.Picture ?? new byte[0];
            PrimaryContactTitle = Student.PrimaryContactTitle ?? string.Empty;
            PrimaryContactTitleExtended = Student.PrimaryContactTitleExtended ?? string.Empty;
            PrimaryContactLastName = Student.PrimaryContactLastName ?? string.Empty;
            PrimaryContactFirstName = Student.PrimaryContactFirstName ?? string.Empty;
            PrimaryContactAddress = Student.PrimaryContactAddress ?? string.Empty;
            PrimaryContactTelephone = Student.PrimaryContactTelephone ?? string.Empty;
            PrimaryContactHandy = Student.PrimaryContactHandy ?? string.Empty;
            PrimaryContactEmail = Student.PrimaryContactEmail ?? string.Empty;
            SecondaryContactTitle = Student.SecondaryContactTitle ?? string.Empty;
            SecondaryContactTitleExtended = Student.SecondaryContactTitleExtended ?? string.Empty;
            SecondaryContactLastName = Student.SecondaryContactLastName ?? string.Empty;
            SecondaryContactFirstName = Student.SecondaryContactFirstName ?? string.Empty;
            SecondaryContactAddress = Student.SecondaryContactAddress ?? string.Empty;
            SecondaryContactTelephone = Student.SecondaryContactTelephone ?? string.Empty;
            SecondaryContactHandy = Student.SecondaryContactHandy ?? string.Empty;
            SecondaryContactEmail = Student.SecondaryContactEmail ?? string.Empty;
            ContactName = Student.ContactName ?? string.Empty;
            ContactTelephone = Student.ContactTelephone ?? string.Empty;
            ContactHandy = Student.ContactHandy ?? string.Empty;
            IsSharedAddress = Student.IsSharedAddress ?? true; // preset "Ja" if information is not available

            // Reset the changed indicator
            HasChanged = false;
        }

        /// <summary>
        /// Returns true once the model is stored. Returns false on a duplicate; then nothing is
        /// stored and HasChanged stays set.
        /// </summary>
        private bool Save()
        {
            // Every value is written back, including the class Move may have changed, before the
            // duplicate check. The check therefore compares the model as it would be stored.
            Student.SchoolClass = SchoolClass;
            Student.LastName = LastName;
            Student.FirstName = FirstName;
            Student.ProperName = ProperName;
            Student.Gender = Gender;
            Student.Birthday = Birthday;
            Student.Birthplace = Birthplace;
            Student.Nationality = Nationality;
            Student.Denomination = Denomination;
            Student.Street = Street;
            Student.ZipCode = ZipCode;
            Student.Place = Place;
            Student.Telephone = Telephone;
            Student.Cell = Cell;
            Student.Email = Email;
            Student.Note = Note;
            Student.Picture = Picture;
            Student.PrimaryContactTitle = PrimaryContactTitle;
            Student.PrimaryContactTitleExtended = PrimaryContactTitleExtended;
            Student.PrimaryContactLastName = PrimaryContactLastName;
            Student.PrimaryContactFirstName = PrimaryContactFirstName;
            Student.PrimaryContactAddress = PrimaryContactAddress;
            Student.PrimaryContactTelephone = PrimaryContactTelephone;
            Student.PrimaryContactHandy = PrimaryContactHandy;
            Student.PrimaryContactEmail = PrimaryContactEmail;
            Student.SecondaryContactTitle = SecondaryContactTitle;
            Student.SecondaryContactTitleExtended = SecondaryContactTitleExtended;
            Student.SecondaryContactLastName = SecondaryContactLastName;
            Student.SecondaryContactFirstName = SecondaryContactFirstName;
            Student.SecondaryContactAddress = SecondaryContactAddress;
            Student.SecondaryContactTelephone = SecondaryContactTelephone;
            Student.SecondaryContactHandy = SecondaryContactHandy;
            Student.SecondaryContactEmail = SecondaryContactEmail;
            Student.IsSharedAddress = IsSharedAddress;
            Student.ContactName = ContactName;
            Student.ContactTelephone = ContactTelephone;
            Student.ContactHandy = ContactHandy;

            // Check for duplicates in case this is a new student and ask whether to discard or save the record (only one record can be new at one time)
            if (Models.Student.Repository.Any(s => (s != Student && s.IsDuplicateOf(Student))))
            {
                // On a duplicate the model keeps the copied values but is not saved, and
                // HasChanged stays set. Callers keep the user on this record.
                Dialog.ShowInfo("Dieser Schüler existiert bereits", "Ein Schüler mit den eingegebenen Daten wurde bereits angelegt", "Ok", false);
                return false;
            }

            // A first save also creates the student's ratings. Clearing IsNew afterwards enables
            // DeleteCommand, and later saves take the plain path.
            if (IsNew)
            {
                Student.Save();
                Student.CreateRatings(true);
                IsNew = false;
            }
            else
            {
                Student.Save();
            }

            // Reset the changed indicator
            HasChanged = false;
            return true;
        }

        /// <summary>
        /// Saves pending edits, then binds a fresh blank student appended to Students. This mirrors
        /// the constructor's new-student branch.
        /// </summary>
        private void CreateNew(object parameter)
        {
            // If saving fails, the current record stays bound and no new student is made. After a
            // successful save HasChanged is false, so the Student assignment below does not save
            // again.
            if (HasChanged && !Save())
                return;

            // Set the isNew flag
            IsNew = true;

            // Create a new student
            var student = Models.Student.CreateNew(SchoolClass, true);

            // Need to ensure all fields that are to be 'mandatory' but empty if no other 
            // valid default can be set (i.e. enforce the user to explicitly specify valid 
            // values that are deemed important) are left empty/null
            student.LastName = null;
            student.FirstName = null;
            student.Gender = null;
            student.Birthday = null;

            // Add the new student to the list of students
            Students.Add(student);

            // Go to the new student
            Student = student;

            // Notify observers
            RaiseNewStudentCreated();
        }

        private void RaiseNewStudentCreated()
        {
            // Raised after the new student is bound, so handlers already see it as Student.
            NewStudentCreated?.Invoke(this, EventArgs.Empty);
        }

        private void Delete(object parameter)
        {
            // Only a confirmed deletion removes the model. Declining leaves everything as it was.
            if (Dialog.ShowQuestion("Möchten Sie den Schüler wirklich löschen?", null, "Löschen", "Nicht löschen", false))
            {
                Student.Delete();

                // Reset the changed indicator
                HasChanged = false;
                
                // HasChanged was cleared first, so a later Proceed does not try to save the
                // deleted student. The close request goes through the base class.
                RaiseRequestClose();
            }
        }

        private void GotoPrevious()
        {
            // The position is found by reference, not by equality. The decrement stays in range
            // only because CanGotoPrevious required an index above 0.
            int i = Students.IndexOfReference(Student);
            i--;
            // Assigning through the Student setter saves pending edits first, and keeps the
            // current student if that save fails.
            Student = Students[i];
        }

        private bool CanGotoPrevious()
        {
            int i = Students.IndexOfReference(Student);
            // Also requires a valid record, because moving on triggers a save in the Student
            // setter.
            return (string.IsNullOrEmpty(Error) && i > 0);
        }

        private void GotoNext()
        {
            // The increment stays in range only because CanGotoNext required an index below the
            // last position.
            int i = Students.IndexOfReference(Student);
            i++;
            // Like GotoPrevious, this goes through the Student setter and its save-before-switch
            // rule.
            Student = Students[i];
        }

        private bool CanGotoNext()
        {
            int i = Students.IndexOfReference(Student);
            // With three students, only indexes 0 and 1 allow moving forward.
            return (string.IsNullOrEmpty(Error) && i < (Students.Count - 1));
        }

        private void ShowGoogleMaps()
        {
            // Passes the bound model, not the edited fields of this view model.
            GoogleMaps.Show(Student);
        }

        private void SendMail()
        {
            // Uses the edited Email field, so unsaved changes are included. A null or empty
            // address yields a bare mailto: URI.
            string mailTo = $"mailto:{(this.Email ?? string.Empty)}";

            // Invoke standard mail client
            try
            {
                // UseShellExecute lets the shell resolve the mailto: URI to the registered
                // handler. A missing or failing handler surfaces as the Win32Exception below.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(mailTo) { UseShellExecute = true });
            }
            catch (System.ComponentModel.Win32Exception x)
            {
                // Display error message
                Dialog.ShowError("Der Standard-E-Mail-Client konnte nicht geöffnet werden", "Bitte vergewissern Sie sich, dass ein E-Mail-Client installiert und eingerichtet ist und versuchen Sie es erneut.", x, true);
            }
        }

        private void InsertTextModule()
        {
            // Get default text module
            var defaultTextModule = Models.TextModule.Repository.Where(t => t.Number.GetValueOrDefault() == 444).FirstOrDefault();
            // Uses the first module whose Number is 444; a null Number counts as 0 through
            // GetValueOrDefault. Without such a module the command does nothing.
            if (defaultTextModule == null)
                return;


            // Get text module text
            var text = defaultTextModule.Evaluate(Student, true);
            // A null result leaves Note unchanged. Any other text replaces the whole note rather
            // than being appended, and marks the record dirty.
            if (text == null)
                return;

            // Replace the note with the new text
            Note = text;
        }

        /// <summary>
        /// Lets the user pick an image file, optionally scales it, and stores it as JPEG bytes in
        /// Picture. Load errors are reported in a dialog instead of being thrown.
        /// </summary>
        private void SelectPicture(object parameter)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // Only .jpg and .png files are offered.
            openFileDialog.Filter = "Unterstützte Bildformate (*.jpg, *.png)|*.jpg;*.png";
            // ShowDialog returns a nullable bool, so cancelling or closing the dialog leaves the
            // picture untouched.
            if (openFileDialog.ShowDialog() == true)
            {
                // Image.FromFile reports an unreadable or unsupported image as
                // OutOfMemoryException. That is why that type is caught next to IOException.
                try
                {
                    // Load the image and resize it to save space
                    using (Image image = Image.FromFile(openFileDialog.FileName))
                    {
                        // Each setting falls back to its default when AppConfig returns null:
                        // resizing on, and a target box of 264 by 340 pixels.
                        bool isResize = (bool?)AppConfig.GetValue("Student.Image.IsResizeEnabled") ?? true;
                        int nWidth = (int?)AppConfig.GetValue("Student.Image.ResizeWidth") ?? 264;
                        int nHeight = (int?)AppConfig.GetValue("Student.Image.ResizeHeight") ?? 340;
                        // Without resizing, a clone is taken so that the inner using block always
                        // disposes its own image, separate from the loaded one.
                        using (Image resized = isResize ? ResizeImage(image, new Size(nWidth, nHeight)) : (Image)image.Clone())
                        {
                            // Save image into memory stream as JPEG stream
                            using (MemoryStream ms = new MemoryStream())
                            {
                                // Always encoded as JPEG, whatever the source format, so a PNG
                                // loses any transparency.
                                resized.Save(ms, ImageFormat.Jpeg);
                                // The assignment through Picture marks the record dirty. The bytes
                                // reach the model only in Save.
                                byte[] buffer = ms.ToArray();

                                // Assign updated picture to bound datamodel
                                Picture = buffer;
                            }
                        }
                    }
                }
                catch (System.IO.IOException x)
                {
                    // Display error message
                    Dialog.ShowError("Das Bild konnte nicht eingelesen werden", "Möglicherweise befindet sich das Bild momentan im Zugriff durch ein anderes Programm. Bitte vergewissern Sie sich, dass dies nicht der Fall ist und versuchen Sie es erneut.", x, true);
                }
                catch (System.OutOfMemoryException x)
                {
                    // Display error message
                    Dialog.ShowError("Das Bild konnte nicht eingelesen werden", "Die Bilddatei ist entweder beschädigt oder hat ein nicht unterstütztes Dateiformat.", x, true);
                }
            }
        }

        /// <summary>
        /// Scales by the smaller of the width and height ratios, so the result fits inside the box
        /// and keeps its aspect ratio; images smaller than the box are enlarged. For 528 by 528
        /// into 264 by 340, the ratios are 0.5 and about 0.64, so 0.5 gives 264 by 264. The caller
        /// owns the returned bitmap and must dispose it, as SelectPicture does.
        /// </summary>
        public static Image ResizeImage(Image imgToResize, Size size)
        {
            //Get the image current width  
            int sourceWidth = imgToResize.Width;
            //Get the image current height  
            int sourceHeight = imgToResize.Height;
            float nPercent = 0;
            float nPercentW = 0;
            float nPercentH = 0;
            //Calulate  width with new desired size  
            nPercentW = ((float)size.Width / (float)sourceWidth);
            //Calculate height with new desired size  
            nPercentH = ((float)size.Height / (float)sourceHeight);
            // The smaller ratio makes the limiting side match the box. For 528 by 680, both ratios
            // are 0.5 and the result is exactly 264 by 340.
            if (nPercentH < nPercentW)
                nPercent = nPercentH;
            else
                nPercent = nPercentW;
            //New Width  
            int destWidth = (int)(sourceWidth * nPercent);
            //New Height  
            int destHeight = (int)(sourceHeight * nPercent);
            // The int casts truncate, so a fractional size is rounded down.
            Bitmap b = new Bitmap(destWidth, destHeight);
            using (Graphics g = Graphics.FromImage(b))
            {
                // Bicubic interpolation gives smoother results when shrinking photos than the
                // cheaper modes.
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                // Draw image with new width and height  
                g.DrawImage(imgToResize, 0, 0, destWidth, destHeight);
            }
            return b;
        }

        private void RemovePicture(object parameter)
        {
            if (Dialog.ShowQuestion("Möchten Sie das Schülerbild wirklich entfernen?", null, "Entfernen", "Nicht entfernen", false))
            {
                // An empty array rather than null matches Load's convention and turns
                // RemovePictureCommand off through CanRemovePicture.
                Picture = new byte[0];
            }
        }

        private bool CanRemovePicture(object parameter)
        {
            // Both null and zero-length arrays count as no picture.
            return (Picture != null) && (Picture.Length > 0);
        }

        private void Move(object parameter)
        {
            // The current class is excluded, so the dialog offers only actual targets, sorted.
            var classes = Models.SchoolClass.Repository.Where(c => (c != this.SchoolClass)).Sort().ToArray();

            // Any result other than positive, such as cancelling, leaves the class unchanged.
            if (Dialog.ListBox("Wechsel in andere Klasse (keine Versetzung)", "Zielklasse", classes, out Models.SchoolClass schoolClass, "Wechseln", "Nicht wechseln") != DialogResult.Positive)
                return;
                
            // The setter only marks the record dirty. The move reaches the model in Save, and
            // Students stays as it was loaded.
            this.SchoolClass = schoolClass;
        }

        private bool CanMove(object parameter)
        {
            // Needs at least one class other than the current one.
            return this.SchoolClass != null && Models.SchoolClass.Repository.Any(c => (c != this.SchoolClass));
        }

        /// <summary>
        /// Fills only the primary contact fields that are null, empty or whitespace, using the
        /// student's own last name, telephone and address. Fields that are already filled are kept.
        /// </summary>
        private void FillPrimaryContact(object parameter)
        {
            // Last name
            if (string.IsNullOrWhiteSpace(PrimaryContactLastName))
                PrimaryContactLastName = (!string.IsNullOrWhiteSpace(LastName)) ? LastName : string.Empty;

            // Telephone
            if (string.IsNullOrWhiteSpace(PrimaryContactTelephone))
                PrimaryContactTelephone = (!string.IsNullOrWhiteSpace(Telephone)) ? Telephone : string.Empty;

            // Address
            if (string.IsNullOrWhiteSpace(PrimaryContactAddress))
            {
                // Street comes first, then zip code and place on a second line. With street S, zip
                // Z and place P the result is S, a line break, then Z P. Without a zip it is S, a
                // line break, then P. With no street, the text starts with the line break.
                PrimaryContactAddress = (!string.IsNullOrWhiteSpace(Street)) ? Street : string.Empty;
                // Each += goes through the setter again, so change and Error notifications fire
                // once for every part appended.
                if(!string.IsNullOrWhiteSpace(ZipCode))
                    PrimaryContactAddress += "\r\n" + ZipCode;
                if(!string.IsNullOrWhiteSpace(Place))
                    PrimaryContactAddress += (string.IsNullOrWhiteSpace(ZipCode) ? "\r\n" : " ") + Place;
            }
        }

        /// <summary>
        /// Same rules and address layout as FillPrimaryContact, applied to the secondary contact
        /// fields.
        /// </summary>
        private void FillSecondaryContact(object parameter)
        {
            // Last name
            if (string.IsNullOrWhiteSpace(SecondaryContactLastName))
                SecondaryContactLastName = (!string.IsNullOrWhiteSpace(LastName)) ? LastName : string.Empty;

            // Telephone
            if (string.IsNullOrWhiteSpace(SecondaryContactTelephone))
                SecondaryContactTelephone = (!string.IsNullOrWhiteSpace(Telephone)) ? Telephone : string.Empty;

            // Address
            if (string.IsNullOrWhiteSpace(SecondaryContactAddress))
            {
                // Reads the student's own Street, ZipCode and Place, not the primary contact, so
                // both contacts get the same address text.
                SecondaryContactAddress = (!string.IsNullOrWhiteSpace(Street)) ? Street : string.Empty;
                if (!string.IsNullOrWhiteSpace(ZipCode))
                    SecondaryContactAddress += "\r\n" + ZipCode;
                if (!string.IsNullOrWhiteSpace(Place))
                    SecondaryContactAddress += (string.IsNullOrWhiteSpace(ZipCode) ? "\r\n" : " ") + Place;
            }
        }

        #endregion

    }

    #endregion
}
