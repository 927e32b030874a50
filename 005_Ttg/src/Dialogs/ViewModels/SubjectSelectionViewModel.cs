/*
 * Builds the list of subjects a user can tick in a dialog, filtered by class year, by whether
 * grade subjects are shown and by per-year visibility. The constructor and the ClassYear setter
 * run the same steps: filter and sort the repository, append tagged subjects still missing, then
 * maybe prepend a made-up grade block entry. Subjects wraps the private collection read-only, so
 * the view sees each refill in place. Only the page-break flag is stored, through Load and Save.
 */
namespace Jalbebex.Ttg.Dialogs.ViewModels
{
  #region Using Directives

  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;
  using System.Windows.Input;

  using BusinessLogicLayer;
  using BusinessLogicLayer.Models;

  using Engine.Core;
  using Engine.UI;

  using Extensions;

  using Framework;

  #endregion

  public sealed class SubjectSelectionViewModel : ViewModelBase, IPersistent
  {
    private readonly ObservableCollection<SelectableObject<Subject>> subjects;
    private readonly bool onlyEnabledSubjects, showGrades;

    private bool isPageBreakEnabled;
    private int classYear;

    private bool isCheckedReportMode;

    public SubjectSelectionViewModel(int classYear, bool onlyEnabledSubjects, bool showGrades, bool isCheckedReportMode = false)
    {
      // The field is set first because the filter below reads the ClassYear property.
      this.classYear = classYear;
      this.onlyEnabledSubjects = onlyEnabledSubjects;
      this.showGrades = showGrades;
      this.isCheckedReportMode = isCheckedReportMode;

      subjects = new ObservableCollection<SelectableObject<Subject>>(Subject.Repository.Where(s =>
      {
        // Any subject whose IsGrade is anything other than false is dropped unless showGrades is
        // set.
        if (!this.showGrades && s.IsGrade != false)
          return false;

        return !this.onlyEnabledSubjects || s.GetVisibility(ClassYear);
      }).Sort().Select(s => new SelectableObject<Subject>(s)));

      // Tagged subjects are appended after the sorted block even if the filter excluded them, and
      // their order is not sorted.
      foreach (var subject in Subject.Repository.Where(s => s.HasAnyTag))
        if (!subjects.Any(s => s.Object == subject)) // add keyword subjects
          subjects.Add(new SelectableObject<Subject>(subject));

      // A new Subject is made for the grade block entry each time, not taken from the repository.
      // It goes at index 0, so it sits above every sorted subject.
      if (this.classYear > 2 &&
          Schools.IsPrimarySchoolLowerSaxony &&
          !this.isCheckedReportMode) // no grades up to 2nd class allowed
        subjects.Insert(0, new SelectableObject<Subject>(new Subject { IsGrade = true, Title = "Notenblock" }));
      
      Subjects = new ReadOnlyObservableCollection<SelectableObject<Subject>>(subjects);

      var fromClassYear = (int?)Setting.Get("MinClassYear") ?? 0;
      var toClassYear = (int?)Setting.Get("MaxClassYear") ?? 13;
      // With MinClassYear 1 and MaxClassYear 4 the count is 4, giving 1 to 4. If neither is set,
      // the range is 0 to 13, fourteen years. If the maximum is below the minimum, Math.Max yields
      // 0 and the list is empty.
      ClassYears = new List<int>(Enumerable.Range(fromClassYear, Math.Max(0, toClassYear - fromClassYear + 1)));
    }

    public ReadOnlyObservableCollection<SelectableObject<Subject>> Subjects { get; private set; }
    public List<int> ClassYears { get; private set; }
    public bool IsPageBreakEnabled
    {
      get { return isPageBreakEnabled; }
      set
      {
        if (isPageBreakEnabled == value)
          return;

        isPageBreakEnabled = value;
        RaisePropertyChanged("IsPageBreakEnabled");
      }
    }

    public int ClassYear
    {
      get { return classYear; }
      set
      {
        if (classYear == value)
          return;

        // The field changes before the refill so the filter's ClassYear call sees the new year.
        classYear = value;
        RaisePropertyChanged("ClassYear");

        // regenerate subjects observable collection
        subjects.Fill(Subject.Repository.Where(s =>
        {
          if (!showGrades && s.IsGrade != false)
            return false;

          return !onlyEnabledSubjects || s.GetVisibility(ClassYear);
        }).Sort().Select(s => new SelectableObject<Subject>(s)));

        foreach (var subject in Subject.Repository.Where(s => s.HasAnyTag))
          if (!subjects.Any(s => s.Object == subject)) // add keyword subjects
            subjects.Add(new SelectableObject<Subject>(subject));

        if (classYear > 2 &&
            Schools.IsPrimarySchoolLowerSaxony &&
            !isCheckedReportMode) // no grades up to 2nd class allowed
          subjects.Insert(0, new SelectableObject<Subject>(new Subject { IsGrade = true, Title = "Notenblock" }));
      }
    }

    private ICommand selectAllCommand;

    public ICommand SelectAllCommand
    {
      // The command is made on first access and then reused.
      get { return selectAllCommand ?? (selectAllCommand = new RelayCommand(SelectAll)); }
    }

    private ICommand selectNoneCommand;

    public ICommand SelectNoneCommand
    {
      get { return selectNoneCommand ?? (selectNoneCommand = new RelayCommand(SelectNone)); }
    }

    #region SelectAll() | SelectNone()

    /// <summary>
    /// The command parameter is ignored; every listed subject is ticked.
    /// </summary>
    private void SelectAll(object parameter)
    {
      foreach (var subject in Subjects)
        subject.IsSelected = true;
    }

    private void SelectNone(object parameter)
    {
      foreach (var subject in Subjects)
        subject.IsSelected = false;
    }

    #endregion

    #region IPersistent Member

    public bool Load()
    {
      // With no stored value the flag falls back to false.
      IsPageBreakEnabled = (bool?)LoadValue("IsPageBreakEnabled") ?? default(bool);
    
      return true;
    }

    public bool Save()
    {
      SaveValue("IsPageBreakEnabled", IsPageBreakEnabled);
    
      return true;
    }

    #endregion
  }
}
