using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.Engine;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.Text;
using Jalbebex.Ttg.Engine.Threading;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.Text.Resources;

namespace Jalbebex.Ttg.ViewModels
{
  /// <summary>
  /// Represents the view-model for the school class dialog.
  /// </summary>
  public class SchoolClassViewModel : ViewModelBase, IProceedControl
  {
    // Fields.
    private SchoolClass schoolClass;
    private Boolean isNew;
    private String className;
    private Nullable<Int32> classYear;
    private String teacher;
    private String teacherAbbreviation;
    private String note;
    private ICommand createNewCommand;
    private ICommand deleteCommand;
    private ICommand gotoPreviousCommand;
    private ICommand gotoNextCommand;

    /// <summary>
    /// Initializes a new instance of the SchoolClassViewModel class.
    /// </summary>
    /// <param name="schoolClass">The school class to show. If null, a class is created.</param>
    public SchoolClassViewModel(SchoolClass schoolClass = null)
    {
      // Load all school classes.
      this.SchoolClasses = new ObservableCollection<SchoolClass>(SchoolClass.Repository.AsEnumerable().OrderBy(c => c.ClassYear).ThenBy(c => c.ClassName));

      this.SchoolClass = null;
      // IsNew is taken from the argument before the argument is replaced below, so only a null
      // argument starts the dialog in create mode.
      this.IsNew = schoolClass == null;

      // Create new school class?
      if (this.IsNew)
      {
        // A new class starts with name and year cleared, so the user has to enter both. It is
        // added to the list because navigation finds the current class by reference in it.
        schoolClass = SchoolClass.CreateNew(true);
        schoolClass.ClassName = null;
        schoolClass.ClassYear = null;
        this.SchoolClasses.Add(schoolClass);
      }

      // The field is still null here, so the setter skips Proceed and goes straight to Load.
      this.SchoolClass = schoolClass;      

      // Set window title.
      this.Title = "Klasseneingabe";

      // Set help id.
      this.HelpId = "008";
    }

    /// <summary>
    /// Gets or sets the name of the class.
    /// </summary>
    /// <value>The name of the class.</value>
    public String ClassName
    {
      get { return this.className; }
      set
      {
        if (this.className != value)
        {
          this.className = value;
          this.HasChanged = true;
          RaisePropertyChanged("ClassName");
          RaisePropertyChanged("Error");
          // IsInactive is derived from the name, so it must be raised again whenever the name
          // changes.
          RaisePropertyChanged("IsInactive");
        }
      }
    }

    /// <summary>
    /// Gets or sets the class year.
    /// </summary>
    /// <value>The class year.</value>
    public Nullable<Int32> ClassYear
    {
      get { return this.classYear; }
      set
      {
        if (this.classYear == value)
          return;

        // Warn the user of important consequences.
        if (!this.IsNew)
        {
          var message = "Eine Änderung des Jahrgangs hat Auswirkungen auf den Datenbestand aller zur Klasse gehörigen Schüler. Ändern Sie den Jahrgang nur, wenn er zuvor aus Versehen falsch zugewiesen wurde.";
          var result = Dialog.ShowProtection(
            "Jahrgang ändern",
            message,
            "Ändern",
            "Nicht ändern");

          if (result != DialogResult.Positive)
          {
            // Raising without storing makes the bound control read the old year back, which drops
            // the user's choice.
            RaisePropertyChanged("ClassYear");
            return;
          }
        }

        this.classYear = value;
        this.HasChanged = true;
        RaisePropertyChanged("ClassYear");
        RaisePropertyChanged("Error");
      }
    }

    /// <summary>
    /// Gets or sets the teacher.
    /// </summary>
    /// <value>The class teacher.</value>
    public String Teacher
    {
      get { return this.teacher; }
      set
      {
        if (this.teacher != value)
        {
          this.teacher = value;
          this.HasChanged = true;
          RaisePropertyChanged("Teacher");
          RaisePropertyChanged("Error");
        }
      }
    }

    /// <summary>
    /// Gets or sets the teacher abbreviation.
    /// </summary>
    /// <value>The class teacher abbreviation.</value>
    public String TeacherAbbreviation
    {
      get { return this.teacherAbbreviation; }
      set
      {
        if (this.teacherAbbreviation != value)
        {
          this.teacherAbbreviation = value;
          this.HasChanged = true;
          RaisePropertyChanged("TeacherAbbreviation");
          RaisePropertyChanged("Error");
        }
      }
    }

    /// <summary>
    /// Gets or sets the note.
    /// </summary>
    /// <value>The note.</value>
    public String Note
    {
      get { return this.note; }
      set
      {
        if (this.note != value)
        {
          this.note = value;
          this.HasChanged = true;
          RaisePropertyChanged("Note");
          RaisePropertyChanged("Error");
        }
      }
    }

    /// <summary>
    /// Gets a value indicating whether the class is inactive.
    /// </summary>
    public Boolean IsInactive
    {
      // Inactivity is kept only as the suffix " (inaktiv)" in the name, compared case-sensitively.
      // "5a (inaktiv)" is inactive, "5a (Inaktiv)" is not.
      get { return this.ClassName != null && this.ClassName.EndsWith(" (inaktiv)"); }
    }

    /// <summary>
    /// Gets a value indicating if the school class is new.
    /// </summary>
    /// <value>A value indicating whether the school class is new.</value>
    public Boolean IsNew
    {
      get { return this.isNew; }
      private set
      {
        if (this.isNew != value)
        {
          this.isNew = value;
          RaisePropertyChanged("IsNew");
        }
      }
    }

    /// <summary>
    /// Gets a value indicating whether the user can proceed to the next of the previous school class.
    /// </summary>
    /// <value>A value indicating whether the user can proceed to the next of the previous school class.</value>
    public Boolean CanProceed
    {
      get { return true; }
    }

    /// <summary>
    /// Gets the command to create a new school class.
    /// </summary>
    /// <value>The command to create a new school class.</value>
    public ICommand CreateNewCommand
    {
      // A new class can only be started while the current one has no validation errors, because
      // CreateNew saves the current one first.
      get { return this.createNewCommand ?? (this.createNewCommand = new RelayCommand(this.CreateNew, p => String.IsNullOrEmpty(this.Error), "Neue Klasse")); }
    }

    /// <summary>
    /// Gets the command to delete a school class.
    /// </summary>
    /// <value>The command to delete a school class.</value>
    public ICommand DeleteCommand
    {
      // An unsaved new class cannot be deleted.
      get { return this.deleteCommand ?? (this.deleteCommand = new RelayCommand(this.Delete, p => !this.IsNew, "Klasse löschen")); }
    }

    /// <summary>
    /// Gets the command to navigate to the previous school class.
    /// </summary>
    /// <value>The command to navigate to the previous school class.</value>
    public ICommand GotoPreviousCommand
    {
      get { return this.gotoPreviousCommand ?? (this.gotoPreviousCommand = new RelayCommand(p => this.GotoPrevious(), p => this.CanGotoPrevious(), "Vorige Klasse")); }
    }

    /// <summary>
    /// Gets the command to navigate to the next school class.
    /// </summary>
    /// <value>The command to navigate to the next school class.</value>
    public ICommand GotoNextCommand
    {
      get { return this.gotoNextCommand ?? (this.gotoNextCommand = new RelayCommand(p => this.GotoNext(), p => this.CanGotoNext(), "Nächste Klasse")); }
    }

    /// <summary>
    /// Gets the command to set the class active.
    /// </summary>
    public ICommand SetActiveCommand
    {
      // Commands are cached under the given name, so each command needs its own key.
      get { return CreateOrGetCommand(p => this.SetActive(), p => this.CanSetActive(), "SetActiveCommand"); }
    }

    /// <summary>
    /// Gets the command to set the class inactive.
    /// </summary>
    public ICommand SetInactiveCommand
    {
      get { return CreateOrGetCommand(p => this.SetInactive(), p => this.CanSetInactive(), "SetInactiveCommand"); }
    }

    /// <summary>
    /// Gets a list of possible class years.
    /// </summary>
    public IEnumerable<Int32> PossibleYears
    {
      get
      {
        // Unset settings fall back to 0 and 13, which gives the 14 years 0 to 13. A maximum one
        // below the minimum gives an empty list, and anything lower makes Enumerable.Range throw.
        var min = ((Nullable<Int32>)Setting.Get("MinClassYear")).GetValueOrDefault();
        var max = ((Nullable<Int32>)Setting.Get("MaxClassYear")).GetValueOrDefault(13);
        return Enumerable.Range(min, max - min + 1);
      }
    }

    /// <summary>
    /// Gets the amount of students for this school class.
    /// </summary>
    public Int32 StudentCount
    {
      // Students are matched by object identity with the shown model instance, not by value. Each
      // count enumerates the whole repository.
      get { return Student.Repository.Where(s => ReferenceEquals(s.SchoolClass, this.schoolClass)).Count(); }
    }

    /// <summary>
    /// Gets the amount of male students for this school class.
    /// </summary>
    public Int32 MaleStudentCount
    {
      // Students whose gender is neither value are counted only in the total.
      get { return Student.Repository.Where(s => ReferenceEquals(s.SchoolClass, this.schoolClass) && s.Gender == Strings.Male).Count(); }
    }

    /// <summary>
    /// Gets the amount of female students for this school class.
    /// </summary>
    public Int32 FemaleStudentCount
    {
      get { return Student.Repository.Where(s => ReferenceEquals(s.SchoolClass, this.schoolClass) && s.Gender == Strings.Female).Count(); }
    }

    /// <summary>
    /// Gets the school classes.
    /// </summary>
    /// <value>The school classes.</value>
    public ObservableCollection<SchoolClass> SchoolClasses { get; private set; }

    /// <summary>
    /// Gets or sets the school classes.
    /// </summary>
    /// <value>The school classes.</value>
    public SchoolClass SchoolClass
    {
      get { return this.schoolClass; }
      set
      {
        if (!ReferenceEquals(this.schoolClass, value))
        {
          // Save pending changes.
          if (this.schoolClass != null && !this.Proceed())
          {
            RaisePropertyChanged("SchoolClass");
            return;
          }

          this.schoolClass = value;
          RaisePropertyChanged("SchoolClass");

          // Save active school class.
          Active.SetSchoolClass(this.schoolClass);

          // Load school class.
          this.Load();

          // The counts depend only on the class reference, so they are refreshed after each
          // switch.
          RaisePropertyChanged("StudentCount");
          RaisePropertyChanged("MaleStudentCount");
          RaisePropertyChanged("FemaleStudentCount");
        }
      }
    }

    /// <summary>
    /// Gets a value indicating whether this instance has changed.
    /// </summary>
    /// <value><c>true</c> if this instance has changed; otherwise, <c>false</c>.</value>
    public Boolean HasChanged { get; private set; }

    /// <summary>
    /// Saves changes to the current school class.
    /// </summary>
    public Boolean Proceed()
    {
      // Returns true when nothing is pending, when a valid edit was saved, or when the user
      // discards an invalid edit. False keeps the user on the current class. A discarded edit is
      // never written to the model; the next Load overwrites it.
      if (!this.HasChanged)
        return true;

      if (String.IsNullOrEmpty(this.Error))
        return this.Save();

      if (!Dialog.ShowQuestion("Möchten Sie die Änderungen an dieser Klasse wirklich verwerfen?",
        "Die Änderungen an dieser Klasse können nicht gespeichert werden, da mindestens ein (markiertes) Pflichtfeld nicht gefüllt ist.", "Verwerfen", "Nicht verwerfen", false))
        return false;

      return true;
    }

    /// <summary>
    /// Returns a System.String that represents the current Object.
    /// </summary>
    /// <returns>A System.String that represents the current Object.</returns>
    public override String ToString()
    {
      return this.SchoolClass.ToString();
    }

    /// <summary>
    /// When implemented in a derived class, validates a property for the specified property name.
    /// </summary>
    /// <param name="propertyName">Name of the property.</param>
    /// <returns>An error string.</returns>
    protected override String ValidateProperty(String propertyName)
    {
      // Every public property of this view model is validated by the model under the same name, so
      // bindable properties must keep the model's property names. Names not found here go to the
      // base class.
      var property = GetType().GetProperty(propertyName);
      if (property != null)
      {
        var value = property.GetValue(this, null);
        var defaultValue = this.SchoolClass.ValidatePropertyValue(propertyName, value);
        if (defaultValue != null)
          return defaultValue;
      }
      else
      {
        var defaultValue = base.ValidateProperty(propertyName);
        if (defaultValue != null)
          return defaultValue;
      }

      return null;
    }

    /// <summary>
    /// Loads the properties from the model.
    /// </summary>
    private void Load()
    {
      // The setters raise Error and set HasChanged while loading. The year bypasses its setter so
      // no confirmation dialog appears, and it is raised by hand below. HasChanged must therefore
      // be cleared last.
      this.ClassName = this.SchoolClass.ClassName;
      this.classYear = this.SchoolClass.ClassYear;
      // Missing texts are shown as empty strings, so a later save writes empty strings back
      // instead of null.
      this.Teacher = this.SchoolClass.Teacher ?? String.Empty;
      this.TeacherAbbreviation = this.SchoolClass.TeacherAbbreviation ?? String.Empty;
      this.Note = this.SchoolClass.Note ?? String.Empty;

      RaisePropertyChanged("ClassYear");

      this.HasChanged = false;
    }

    /// <summary>
    /// Saves the edited school class.
    /// </summary>
    private Boolean Save()
    {
      // Save is only reached in an error-free state, in which the name is expected to be set.
      Release.Require(this.ClassName != null);

      // Ensure that no duplicated school class names are created.
      var loweredClassName = this.ClassName.Trim(' ').ToLower();
      if (SchoolClass.Repository.Any(c => c.ClassName != null && !ReferenceEquals(c, this.SchoolClass) && c.ClassName.Trim(' ').ToLower() == loweredClassName))
      {
        Dialog.ShowInfo("Klasse speichern",
          String.Format("Die Klasse \"{0}\" existiert bereits, bitte wählen Sie eine andere Bezeichnung aus.", this.ClassName),
          Strings.Ok);

        return false;
      }

      // Remove cached views, if the class name changed.
      if (this.SchoolClass.ClassName != this.ClassName)
      {
        var viewModel = MainWindow.Instance.DataContext as MainWindowViewModel;
        viewModel?.RemoveViewsFromCache();
      }

      this.SchoolClass.ClassName = this.ClassName;
      this.SchoolClass.ClassYear = this.ClassYear;
      this.SchoolClass.Teacher = this.Teacher;
      this.SchoolClass.TeacherAbbreviation = this.TeacherAbbreviation;
      this.SchoolClass.Note = this.Note;

      // Set last promotion date if the class is about to be activated.
      if (this.SchoolClass.IsInactive && !this.IsInactive)
        this.SchoolClass.LastPromotion = SchoolTimestamp.Current.Timestamp;

      // Save to database.
      if (this.IsNew)
        this.IsNew = false;
      this.SchoolClass.Save();
      this.HasChanged = false;

      return true;
    }

    /// <summary>
    /// Creates a new empty school class.
    /// </summary>
    /// <param name="parameter">The parameter.</param>
    private void CreateNew(Object parameter)
    {
      // Save currently active school class.
      if (this.HasChanged && !this.Save())
        return;

      // IsNew is set before the switch. HasChanged is false after the save, so the setter's
      // Proceed returns at once.
      this.IsNew = true;

      var temp = SchoolClass.CreateNew(true);
      temp.ClassName = null;
      temp.ClassYear = null;
      this.SchoolClasses.Add(temp);
      this.SchoolClass = temp;
    }

    /// <summary>
    /// Deletes the current class.
    /// </summary>
    /// <param name="parameter">The parameter.</param>
    private void Delete(Object parameter)
    {
      // Warn the user of important consequences.
      var result = Dialog.ShowProtection(
        "Klasse löschen",
        "Die Klasse und die dazugehörigen Schüler werden gelöscht.",
        "Löschen",
        "Nicht löschen");

      if (result == DialogResult.Positive)
      {
        this.SchoolClass.Delete();

        // Clearing HasChanged keeps Proceed from saving the deleted class again.
        this.HasChanged = false;
        RaiseRequestClose();
      }
    }

    /// <summary>
    /// Navigates to the previous class.
    /// </summary>
    private void GotoPrevious()
    {
      // Relies on CanGotoPrevious; at the first entry the index would become -1 and the indexer
      // would throw.
      var index = this.SchoolClasses.IndexOfReference(this.SchoolClass);
      --index;
      this.SchoolClass = this.SchoolClasses[index];
    }

    /// <summary>
    /// Gets a value indicating whether the current class has a previous class.
    /// </summary>
    /// <returns><c>true</c> if the user can navigate to the previous class, otherwise <c>false</c>.</returns>
    private Boolean CanGotoPrevious()
    {
      // Navigation is blocked while validation errors exist, because switching would otherwise ask
      // whether to discard them.
      return String.IsNullOrEmpty(this.Error) && this.SchoolClasses.IndexOfReference(this.SchoolClass) > 0;
    }

    /// <summary>
    /// Navigates to the next class.
    /// </summary>
    private void GotoNext()
    {
      // Relies on CanGotoNext; at the last entry the indexer would throw.
      var index = this.SchoolClasses.IndexOfReference(this.SchoolClass);
      ++index;
      this.SchoolClass = this.SchoolClasses[index];
    }

    /// <summary>
    /// Gets a value indicating whether the current class has a next class.
    /// </summary>
    /// <returns><c>true</c> if the user can navigate to the next class, otherwise <c>false</c>.</returns>
    private Boolean CanGotoNext()
    {
      return String.IsNullOrEmpty(this.Error) && this.SchoolClasses.IndexOfReference(this.SchoolClass) < this.SchoolClasses.Count - 1;
    }

    /// <summary>
    /// Sets the current class to be active.
    /// </summary>
    public void SetActive()
    {
      if (!this.CanSetActive())
        return;

      // Warn the user of important consequences.
      var result = Dialog.ShowProtection(
        "Klasse aktivieren",
        "Die Klasse wird aktiviert und auf das aktuelle SJ/HJ gesetzt. Eine Versetzung der Klasse ist von nun an möglich und die Historie wird zukünftig wieder erzeugt.",
        "Aktivieren",
        "Nicht aktivieren");

      if (result != DialogResult.Positive)
        return;

      // Remove inactive flag.
      this.ClassName = this.ClassName.Replace(" (inaktiv)", String.Empty);
    }

    /// <summary>
    /// Checks whether the current class can be set to active.
    /// </summary>
    /// <returns><c>true</c> if the current class can be set to active.</returns>
    public Boolean CanSetActive()
    {
      return this.IsInactive;
    }

    /// <summary>
    /// Sets the current class to be inactive.
    /// </summary>
    public void SetInactive()
    {
      if (!this.CanSetInactive())
        return;

      // Warn the user of important consequences.
      var result = Dialog.ShowProtection(
        "Klasse deaktivieren",
        "Solange eine Klasse deaktiviert ist, kann die Bezeichnung nicht verändert werden und eine Versetzung ist ebenfalls nicht möglich. Außerdem wird für die Klasse keine Historie mehr erzeugt.",
        "Deaktivieren",
        "Nicht deaktivieren");

      if (result != DialogResult.Positive)
        return;

      // Append inactive flag.
      this.ClassName = this.ClassName + " (inaktiv)";
    }

    /// <summary>
    /// Checks whether the current class can be set to inactive.
    /// </summary>
    /// <returns><c>true</c> if the current class can be set to inactive.</returns>
    public Boolean CanSetInactive()
    {
      return !this.IsInactive;
    }
  }
}
