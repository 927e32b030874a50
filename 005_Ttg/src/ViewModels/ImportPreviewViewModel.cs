/*
 * Builds a read-only preview of an import before it is applied. InitializeAsync runs on a
 * background task and fills the class and student collections through the UI dispatcher, according
 * to the import mode. It turns incoming and existing ratings into copies whose text is marked red,
 * groups those copies by student, and renders each student's ratings as HTML converted to XAML.
 * Setting CurrentSchoolClass refills the filtered student list and selects its first student.
 * Setting CurrentStudent looks up that student's stored markup, and the previous and next commands
 * step through the filtered list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Extensions;

namespace Jalbebex.Ttg.ViewModels
{
  public sealed class ImportPreviewViewModel : ViewModelBase
  {
    /// <summary>
    /// Maps each student to the XAML built for them in InitializeAsync; CurrentStudent reads from
    /// it, and students without ratings have no entry.
    /// </summary>
    private readonly Dictionary<Student, string> judgementTexts;
    private SchoolClass currentSchoolClass;
    private Student currentStudent;
    private string currentXaml;
    private ICommand closeCommand;
    private ICommand gotoPreviousCommand;
    private ICommand gotoNextCommand;
    private ObservableCollection<SchoolClass> schoolClassRepository;
    private ObservableCollection<Student> studentRepository;

    public ImportPreviewViewModel(ViewModelBase parent)
    {
      Parent = parent;

      judgementTexts = new Dictionary<Student, string>();

      SchoolClassRepository = new ObservableCollection<SchoolClass>();
      StudentRepository = new ObservableCollection<Student>();
      FilteredStudentRepository = new ObservableCollection<Student>();

      Title = "Importvorschau";
    }

    /// <summary>
    /// Owning view model, assigned once by the constructor.
    /// </summary>
    public ViewModelBase Parent
    {
      get;
      private set;
    }

    /// <summary>
    /// Stores a snapshot of the list of available SchoolClass instances.
    /// </summary>
    public ObservableCollection<SchoolClass> SchoolClassRepository
    {
      get
      {
        return schoolClassRepository;
      }
      private set
      {
        if (schoolClassRepository != value)
        {
          schoolClassRepository = value;
          RaisePropertyChanged("SchoolClassRepository");
        }
      }
    }

    /// <summary>
    /// Stores a snapshot of the list of available Student instances.
    /// </summary>
    public ObservableCollection<Student> StudentRepository
    {
      get
      {
        return studentRepository;
      }
      private set
      {
        if (studentRepository != value)
        {
          studentRepository = value;
          RaisePropertyChanged("StudentRepository");
        }
      }
    }

    /// <summary>
    /// Students of CurrentSchoolClass, sorted by name; the instance stays the same while its
    /// contents are refilled on each class change.
    /// </summary>
    public ObservableCollection<Student> FilteredStudentRepository
    {
      get;
      private set;
    }

    public SchoolClass CurrentSchoolClass
    {
      get
      {
        return currentSchoolClass;
      }
      set
      {
        if (currentSchoolClass != value)
        {
          currentSchoolClass = value;
          RaisePropertyChanged("CurrentSchoolClass");

          // Keeps only students whose class equals the new selection, ordered by last name and
          // then first name.
          var filteredStudents = from student in StudentRepository
                                 where student.SchoolClass == currentSchoolClass
                                 orderby student.LastName, student.FirstName
                                 select student;
          FilteredStudentRepository.Fill(filteredStudents);
          // Selecting the first filtered student loads its markup through the CurrentStudent
          // setter, or sets the student to null when the class has no students.
          CurrentStudent = FilteredStudentRepository.FirstOrDefault();
        }
      }
    }

    /// <summary>
    /// Gets or sets the currently displayed Student.
    /// </summary>
    public Student CurrentStudent
    {
      get
      {
        return currentStudent;
      }
      set
      {
        if (currentStudent != value)
        {
          currentStudent = value;
          RaisePropertyChanged("CurrentStudent");

          // The markup lookup runs only for a non-null student; a student without an entry in
          // judgementTexts shows null.
          if (CurrentStudent != null)
          {
            CurrentXaml = judgementTexts.ContainsKey(currentStudent) ? judgementTexts[currentStudent] : null;
          }
        }
      }
    }

    public string CurrentXaml
    {
      get
      {
        return currentXaml;
      }
      set
      {
        if (currentXaml != value)
        {
          currentXaml = value;
          RaisePropertyChanged("CurrentXaml");
        }
      }
    }

    public ICommand CloseCommand
    {
      get
      {
        // Commands are created on first access and then reused; the third argument is the caption
        // text.
        return closeCommand ?? (closeCommand = new RelayCommand(p => Close(), null, "Zurück"));
      }
    }

    public ICommand GotoPreviousCommand
    {
      get
      {
        return gotoPreviousCommand ?? (gotoPreviousCommand = new RelayCommand(p => GotoPrevious(), p => CanGotoPrevious(), "Voriger Schüler"));
      }
    }

    public ICommand GotoNextCommand
    {
      get
      {
        return gotoNextCommand ?? (gotoNextCommand = new RelayCommand(p => GotoNext(), p => CanGotoNext(), "Nächster Schüler"));
      }
    }

    public Task InitializeAsync(IList<SchoolClass> schoolClassRepository, IList<Student> studentRepository, IList<Rating> ratingRepository, ImportMode importMode, UpdateMode updateMode)
    {
      // The work runs on the thread pool, so every change to the bound collections goes through
      // Dispatcher.Invoke, because WPF requires those changes on the UI thread.
      return Task.Run(() =>
      {
        MainWindow.Instance.Dispatcher.Invoke(() =>
        {
          SchoolClassRepository.Clear();
          StudentRepository.Clear();
        });

        var parsedRatingRepository = new List<Rating>();

        // Full mode previews every existing visible rating together with all passed classes and
        // students.
        if (importMode == ImportMode.Full)
        {
          // Append existing ratings to the collection of parsed ratings
          MainWindow.Instance.Dispatcher.Invoke(() =>
          {
            // ToArray materialises the concatenation first, so the sequence no longer reads from
            // the collection that Fill writes to.
            SchoolClassRepository.Fill(SchoolClassRepository.Concat(schoolClassRepository).ToArray());
            StudentRepository.Fill(StudentRepository.Concat(studentRepository).ToArray());
          });

          foreach (var existingRating in ratingRepository)
          {
            if (existingRating.IsVisible)
            {
              var clone = new Rating(existingRating.Student, existingRating.Subject);
              var classYear = existingRating.Student.SchoolClass.GetClassYear();
              var classTerm = existingRating.Student.SchoolClass.GetClassTerm();

              // Covers years 0 to 13 and terms 1 and 2, 28 cells per rating; the cell for the
              // student's own class year and term takes Current instead of the stored value.
              for (var year = 0; year <= 13; year++)
              {
                for (var term = 1; term <= 2; term++)
                {
                  string value;
                  if (year == classYear && term == classTerm)
                  {
                    value = existingRating.Current;
                  }
                  else
                  {
                    value = existingRating.GetValue(year, term);
                  }

                  // Every copied cell is wrapped in a red span, so the rendered preview shows all
                  // of it as changed.
                  clone.SetValue(year, term, "<span style=\"color:#FF0000\">" + value + "</span>");
                }
              }

              parsedRatingRepository.Add(clone);
            }
          }
        }

        // New and Update modes both add students that are absent from Student.Repository, with
        // their classes and ratings; Update additionally merges ratings of students that already
        // exist.
        if (importMode == ImportMode.New || importMode == ImportMode.Update)
        {
          // Derive lists of new students and school classes
          var newStudents = studentRepository.Where(newStudent => !Student.Repository.Any(existingStudent => existingStudent.Equals(newStudent))).ToList();
          var newSchoolClasses = newStudents.Select(newStudent => newStudent.SchoolClass).Distinct().ToList();

          // Include new ratings in the collection of parsed ratings
          foreach (var newRating in ratingRepository.Where(newRating => newStudents.Contains(newRating.Student)).ToList())
          {
            if (newRating.IsVisible)
            {
              var clone = new Rating(newRating.Student, newRating.Subject);

              for (var year = 0; year <= 13; year++)
              {
                for (var term = 1; term <= 2; term++)
                {
                  var value = newRating.GetValue(year, term);
                  clone.SetValue(year, term, "<span style=\"color:#FF0000\">" + value + "</span>");
                }
              }

              parsedRatingRepository.Add(clone);
            }
          }

          // Add new students and school classes to the repository
          MainWindow.Instance.Dispatcher.Invoke(() =>
          {
            SchoolClassRepository.Fill(SchoolClassRepository.Concat(newSchoolClasses).ToArray());
            StudentRepository.Fill(StudentRepository.Concat(newStudents).ToArray());
          });

          // Duplicates are incoming students Equal to an existing student, the complement of
          // newStudents.
          if (importMode == ImportMode.Update)
          {
            // Derive lists of duplicate students and school classes
            var duplicateStudents = studentRepository.Where(newStudent => Student.Repository.Any(existingStudent => existingStudent.Equals(newStudent))).ToList();
            var duplicateSchoolClasses = duplicateStudents.Select(newStudent => newStudent.SchoolClass).Distinct().ToList();

            // Merge repositories
            var updatedRatings = ratingRepository.Where(newRating => duplicateStudents.Contains(newRating.Student)).ToList();

            // Indexes the existing visible ratings by subject, so each incoming rating searches
            // only the ratings of its own subject.
            var ratingLookup = new Dictionary<Subject, IList<Rating>>();
            foreach (var existingRating in Rating.Repository)
            {
              if (existingRating.IsVisible)
              {
                if (ratingLookup.ContainsKey(existingRating.Subject))
                {
                  ratingLookup[existingRating.Subject].Add(existingRating);
                }
                else
                {
                  var existingRatings = new List<Rating> { existingRating };
                  ratingLookup.Add(existingRating.Subject, existingRatings);
                }
              }
            }

            foreach (var newRating in updatedRatings)
            {
              if (newRating.IsVisible)
              {
                Rating existingRating = null;

                IList<Rating> existingRatings;
                if (ratingLookup.TryGetValue(newRating.Subject, out existingRatings))
                {
                  existingRating = existingRatings.FirstOrDefault(r => r.Equals(newRating));
                }

                // Incoming ratings with no matching existing rating are left out of the preview.
                if (existingRating != null)
                {
                  var clone = new Rating(newRating.Student, newRating.Subject);
                  var judgementText = newRating.Current;
                  var existingJudgementText = existingRating.Current;

                  // An empty incoming text keeps the existing text, or shows a grey placeholder
                  // when both texts are empty.
                  if (judgementText == string.Empty)
                  {
                    clone.Current = existingJudgementText == string.Empty ? "<span style=\"color:#888888\">(kein Beurteilungstext vorhanden)</span>" : existingJudgementText;
                  }
                  else
                  {
                    judgementText = judgementText.Replace("\n", "<br/>");

                    // In Override mode, or when there is no existing text, the new text replaces
                    // the old one entirely and is shown in red.
                    if (updateMode == UpdateMode.Override || existingJudgementText == string.Empty)
                    {
                      clone.Current = "<span style=\"color:#FF0000\">" + (judgementText == string.Empty ? "(Beurteilungstext wird entfernt)" : judgementText) + "</span>";
                    }
                    else
                    {
                      existingJudgementText = existingJudgementText.Replace("\n", "<br/>");
                      // Otherwise the new text is appended in red. For example, existing "Gut."
                      // and new "Besser" give "Gut. <span…>Besser</span>", while existing "Gut.\n"
                      // becomes "Gut.<br/>" and gets no added space.
                      clone.Current = existingJudgementText + (existingJudgementText.EndsWith(" ") || existingJudgementText.EndsWith("<br/>") ? string.Empty : " ") + "<span style=\"color:#FF0000\">" + judgementText + "</span>";
                    }
                  }

                  parsedRatingRepository.Add(clone);
                }
              }
            }

            MainWindow.Instance.Dispatcher.Invoke(() =>
            {
              // Add duplicate school classes and students
              SchoolClassRepository.Fill(SchoolClassRepository.Concat(duplicateSchoolClasses).ToArray());
              StudentRepository.Fill(StudentRepository.Concat(duplicateStudents).ToArray());

              // Sort school classes and students
              SchoolClassRepository = new ObservableCollection<SchoolClass>(SchoolClassRepository.OrderBy(c => c.ClassYear).ThenBy(c => c.ClassName));
              StudentRepository = new ObservableCollection<Student>(StudentRepository.OrderBy(s => s.LastName).ThenBy(s => s.FirstName));
            });
          }
        }

        // Group ratings per student
        var ratingLookup2 = new Dictionary<Student, IList<Rating>>();
        // Groups the visible preview ratings per student for markup building.
        foreach (var rating in parsedRatingRepository)
        {
          if (rating.IsVisible)
          {
            if (ratingLookup2.ContainsKey(rating.Student))
            {
              ratingLookup2[rating.Student].Add(rating);
            }
            else
            {
              var ratings = new List<Rating> { rating };
              ratingLookup2.Add(rating.Student, ratings);
            }
          }
        }

        // Build markup per student
        foreach (var student in this.StudentRepository)
        {
          IList<Rating> ratings;
          // Students without grouped ratings get no markup entry.
          if (ratingLookup2.TryGetValue(student, out ratings))
          {
            // Order by subject rank first and subject title second
            ratings = (from rating in ratings
                       orderby rating.Subject.Position, rating.Subject.Title
                       select rating).ToList();

            // Build grade table
            var sb = new System.Text.StringBuilder();
            sb.Append("<table>");
            // Tracks whether a row is open and how many subjects it holds; each row takes two
            // subjects as title and value cell pairs, so five grade subjects give rows of 2, 2 and
            // 1.
            var open = false;
            var columns = 0;

            foreach (var rating in ratings)
            {
              // Subjects where IsGrade is not false go into the table; the second loop renders
              // subjects where IsGrade is not true as titled paragraphs.
              if (rating.Subject.IsGrade != false)
              {
                // A full row is closed before the next subject is written, and the row is reopened
                // just below.
                if (columns >= 2)
                {
                  sb.Append("</tr>");
                  open = false;
                }

                if (open == false)
                {
                  // Open new row
                  sb.Append("<tr>");
                  columns = 0;
                  open = true;
                }

                sb.AppendFormat("<td>{0}</td>", rating.Subject.Title);
                sb.AppendFormat("<td>{0}</td>", rating.Current);

                columns++;
              }
            }

            // Closes the last row when it holds fewer than two subjects, or when exactly two were
            // written after the final check.
            if (open)
            {
              sb.Append("</tr>");
            }

            sb.Append("</table>");

            foreach (var rating in ratings)
            {
              if (rating.Subject.IsGrade != true)
              {
                sb.AppendFormat("<p><font size=\"5\">{0}<br/></font><font size=\"1\"><br/></font><font size=\"3\">{1}</font></p>", rating.Subject.Title, rating.Current);
              }
            }

            // Wraps the whole markup in a Calibri font element before converting the HTML to XAML
            // for the preview.
            var xaml = HTMLConverter.HtmlToXamlConverter.ConvertHtmlToXaml("<font face=\"Calibri\">" + sb + "</font>", true);
            this.judgementTexts.Add(student, xaml);
          }
        }

        // Select first school class
        MainWindow.Instance.Dispatcher.Invoke(() =>
        {
          // Selecting the first class triggers the filter and the first student, which makes the
          // initial markup visible.
          CurrentSchoolClass = SchoolClassRepository.FirstOrDefault();
        });
      });
    }

    private void GotoPrevious()
    {
      // Finds the current student by reference and moves back one; it relies on CanGotoPrevious
      // having ensured the index is above 0.
      var i = FilteredStudentRepository.IndexOfReference(CurrentStudent);
      i--;
      CurrentStudent = FilteredStudentRepository[i];
    }

    private bool CanGotoPrevious()
    {
      // A current student that is missing from the list gives -1 here, which disables going back.
      var i = FilteredStudentRepository.IndexOfReference(CurrentStudent);
      return i > 0;
    }

    private void GotoNext()
    {
      // With a current student missing from the list, the index -1 becomes 0, so the step selects
      // the first student.
      var i = FilteredStudentRepository.IndexOfReference(CurrentStudent);
      i++;
      CurrentStudent = FilteredStudentRepository[i];
    }

    private bool CanGotoNext()
    {
      var i = FilteredStudentRepository.IndexOfReference(CurrentStudent);
      // True while the current index is before the last one; for example, index 2 of 4 students
      // allows a step, index 3 does not.
      return i < (FilteredStudentRepository.Count - 1);
    }

    private void Close()
    {
      // Signals the view to close the preview; nothing is applied here.
      RaiseRequestClose();
    }
  }
}
