/*
 * Orders school classes by class year, then by class name, as a lazily evaluated sequence that is
 * re-sorted each time it is enumerated.
 */
using System.Collections.Generic;
using System.Linq;

using Jalbebex.Ttg.BusinessLogicLayer.Models;

namespace Jalbebex.Ttg.BusinessLogicLayer {
  public static class EnumerableSchoolClassExtensions {
    public static IEnumerable<SchoolClass> Sort(this IEnumerable<SchoolClass> schoolClasses) {
      return schoolClasses.OrderBy(c => c.ClassYear).ThenBy(c => c.ClassName);
    }
  }
}
