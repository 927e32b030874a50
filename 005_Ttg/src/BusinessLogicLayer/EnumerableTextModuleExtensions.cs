/*
 * Sorts text modules by packet, category, group, number and finally text, each key ascending and
 * each breaking ties left by the one before.
 */
using System.Collections.Generic;
using System.Linq;

using Jalbebex.Ttg.BusinessLogicLayer.Models;

namespace Jalbebex.Ttg.BusinessLogicLayer {
  public static class EnumerableTextModuleExtensions {
    public static IEnumerable<TextModule> Sort(this IEnumerable<TextModule> textModules) {
      return textModules.OrderBy(t => t.Packet).ThenBy(t => t.Category).ThenBy(t => t.Group).ThenBy(t => t.Number).ThenBy(t => t.Text);
    }
  }
}
