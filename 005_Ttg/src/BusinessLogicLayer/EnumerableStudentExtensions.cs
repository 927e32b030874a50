/*
 * Sorts students by a method index read from the app configuration: by name ascending or
 * descending, optionally grouped by gender first.
 */
using System.Collections.Generic;
using System.Linq;

using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.Core;

namespace Jalbebex.Ttg.BusinessLogicLayer {
  public static class EnumerableStudentExtensions {
    public static IEnumerable<Student> Sort(this IEnumerable<Student> students) {
      // A missing config value casts to a null int? and becomes 0, so it takes the default
      // ascending last-name order, as does any index outside 1 to 3.
      switch (((int?)AppConfig.GetValue("Student.SortMethodIndex")).GetValueOrDefault()) {
        case 1:  return students.OrderByDescending(s => s.LastName).ThenByDescending(s => s.FirstName);
        case 2:  return students.OrderBy(s => s.Gender).ThenBy(s => s.LastName).ThenBy(s => s.FirstName);
        case 3:  return students.OrderByDescending(s => s.Gender).ThenByDescending(s => s.LastName).ThenByDescending(s => s.FirstName);
        default: return students.OrderBy(s => s.LastName).ThenBy(s => s.FirstName);
      }
    }
  }
}
