/*
 * Gives three orderings for subjects and one for selectable subject wrappers; each sorts on
 * IsGrade first and then uses position and title as tie-breakers.
 */
using System.Collections.Generic;
using System.Linq;

using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Framework;

namespace Jalbebex.Ttg.BusinessLogicLayer {
  public static class EnumerableSubjectExtensions {
    public static IEnumerable<Subject> Sort(this IEnumerable<Subject> subjects) {
      return subjects.OrderByDescending(s => s.IsGrade).ThenBy(s => s.Position).ThenBy(s => s.Title);
    }

    /// <summary>
    /// Same key order as the Subject overload, with the keys read through the wrapped Object.
    /// </summary>
    public static IEnumerable<SelectableObject<Subject>> Sort(this IEnumerable<SelectableObject<Subject>> subjects) {
      return subjects.OrderByDescending(s => s.Object.IsGrade).ThenBy(s => s.Object.Position).ThenBy(s => s.Object.Title);
    }

    /// <summary>
    /// Only the IsGrade direction flips, so non-graded subjects come first; position and title stay
    /// ascending.
    /// </summary>
    public static IEnumerable<Subject> SortReverse(this IEnumerable<Subject> subjects) {
      return subjects.OrderBy(s => s.IsGrade).ThenBy(s => s.Position).ThenBy(s => s.Title);
    }

    /// <summary>
    /// Graded subjects come first as in Sort, but position and title descend, so positions 1, 2, 3
    /// come out as 3, 2, 1 within each group.
    /// </summary>
    public static IEnumerable<Subject> SortChartBased(this IEnumerable<Subject> subjects) {
      return subjects.OrderByDescending(s => s.IsGrade).ThenByDescending(s => s.Position).ThenByDescending(s => s.Title);
    }
  }
}
