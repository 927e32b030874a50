/*
 * Presents a student's grades for a past class year and term, always flagged as history. The
 * indexer finds a rating by subject name and then by title, points it at the stored year and term
 * with SetHistory, and reads its History value. The indexer's setter writes History on the same
 * rating and raises a change notification. Absence, unexcused absence and delay route through the
 * indexer under their German subject titles. Work and social habits turn their rating's value for
 * the stored year and term into a letter.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Schema;

using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;
using Jalbebex.Ttg.Framework;

namespace Jalbebex.Ttg.BusinessLogicLayer.VirtualModels {
  public sealed class StudentHistoryGrades : StudentGrades {
    /// <summary>
    /// ClassYear and ClassTerm are overwritten after the base constructor runs, so every later
    /// lookup uses the requested history year and term.
    /// </summary>
    public StudentHistoryGrades(Student student, int historyClassYear, int historyTerm) : base(student, true) {
      ClassYear = historyClassYear;
      ClassTerm = historyTerm;
    }

    public override string WorkHabits {
      get {
        if (!IsHistory)
          return base.WorkHabits;

        var whRating = Student.Ratings.FirstOrDefault(r => r.Subject.Title == "Arbeitsverhalten");
        return whRating != null ? LetterConverter.GetLetter(whRating.GetValue(ClassYear, ClassTerm)) : string.Empty;
      }
    }

    public override string SocialHabits {
      get {
        if (!IsHistory)
          return base.SocialHabits;

        var whRating = Student.Ratings.FirstOrDefault(r => r.Subject.Title == "Sozialverhalten");
        return whRating != null ? LetterConverter.GetLetter(whRating.GetValue(ClassYear, ClassTerm)) : string.Empty;
      }
    }

    public override bool IsHistory {
      get { return true; }
    }

    public override string Absence {
      get {
        return this["Versäumniszeit"];
      }
      set {
        // The getter goes through the indexer, which also calls SetHistory on the rating, so this
        // comparison reads the value for this object's year and term.
        if (Absence != value) {
          this["Versäumniszeit"] = value;
          OnPropertyChanged("Absence");
        }
      }
    }

    public override string AbsenceWithoutExcuse {
      get { return this["Unentschuldigt"]; }
      set {
        if (AbsenceWithoutExcuse != value) {
          this["Unentschuldigt"] = value;
          OnPropertyChanged("AbsenceWithoutExcuse");
        }
      }
    }

    public override string Delay {
      get { return this["Verspätung"]; }
      set {
        if (Delay != value) {
          this["Verspätung"] = value;
          OnPropertyChanged("Delay");
        }
      }
    }

    public override string this[string subjectName] {
      get {
        Release.Validate<ArgumentNullException>(subjectName != null);
        var rating = Student.Ratings.FirstOrDefault(r => r.Subject.Name == subjectName);
        if (rating == null) {
          rating = Student.Ratings.FirstOrDefault(r => r.Subject.Title == subjectName);
          if (rating == null)
            return null;
        }

        // SetHistory must run before History is read so that the returned value belongs to this
        // object's year and term.
        rating.SetHistory(ClassYear, ClassTerm);
        return rating.History;
      }
      set {
        Release.Validate<ArgumentNullException>(subjectName != null);
        var rating = Student.Ratings.FirstOrDefault(r => r.Subject.Name == subjectName);
        if (rating == null) {
          rating = Student.Ratings.FirstOrDefault(r => r.Subject.Title == subjectName);
        }

        // The setter does not call SetHistory, so the value goes into whichever year and term the
        // rating was last set to, such as by an earlier read or a SetHistory call.
        if (rating != null) {
          rating.History = value;
          OnPropertyChanged(subjectName);
        }
      }
    }

    /// <summary>
    /// Points every rating of the student at the given year and term; this object's ClassYear and
    /// ClassTerm stay unchanged.
    /// </summary>
    public void SetHistory(int classYear, int term) {
      foreach (var rating in Student.Ratings) {
        rating.SetHistory(classYear, term);
      }
    }
  }
}
