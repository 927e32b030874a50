/*
 * Builds one flat, read-only row of a pivot view for a student, subject, class year and term, with
 * German display names for its columns. The grade comes from the student's rating for that
 * subject. It is the current value when the year and term match the student's class, otherwise the
 * stored value for that year and term, and an empty string when no rating or value is found.
 */
using System.ComponentModel;
using System.Linq;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Extensions;

namespace Jalbebex.Ttg.BusinessLogicLayer.VirtualModels {
  public sealed class PivotRowData {
    public PivotRowData(Student student, Subject subject, int classYear, int term) {
      StudentName = student.LastName + ", " + student.FirstName;
      // A missing setting defaults to true, so abbreviations are used unless the setting is
      // explicitly false.
      bool abbreviation = ((bool?)Setting.Get("UseRepordCardAbbreviations")).GetValueOrDefault(true);
      SubjectTitle = abbreviation ? subject.Abbreviation : subject.Title;
      ClassYear = "JG " + classYear;
      Term = "HJ " + term;

      var rating = student.Ratings.FirstOrDefault(r => r.Subject == subject);
      int classTerm = student.SchoolClass.GetClassYear();
      int schoolTerm = student.SchoolClass.GetClassTerm();
      if (classYear == classTerm && term == schoolTerm) {
        Grade = rating?.Current ?? string.Empty;
      } else {
        Grade = rating?.GetValue(classYear, term) ?? string.Empty;
      }
    }

    [DisplayName("Schüler")]
    public string StudentName { get; private set; }

    [DisplayName("Fach")]
    public string SubjectTitle { get; private set; }

    [DisplayName("Jahrgang")]
    public string ClassYear { get; private set; }

    [DisplayName("Halbjahr")]
    public string Term { get; private set; }

    [DisplayName("Note")]
    public string Grade { get; private set; }
  }
}
