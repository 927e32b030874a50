/*
 * Adds lookups by object identity rather than Equals to sequences and lists. For value types,
 * ReferenceEquals compares separate boxes, so nothing ever matches.
 */
using System.Collections.Generic;
using System.Linq;

namespace Jalbebex.Ttg.Engine.Core
{
    public static class EnumerableExtensions
    {
        public static bool ContainsReference<T>(this IEnumerable<T> enumeration, T item)
        {
            return enumeration.Any(i => ReferenceEquals(i, item));
        }

        public static int IndexOfReference<T>(this IList<T> list, T item)
        {
            for (var i = 0; i < list.Count; i++)
            {
                if (ReferenceEquals(list[i], item))
                {
                    return i;
                }
            }

            return -1;
        }

        public static bool RemoveReference<T>(this IList<T> list, T item)
        {
            // Removes only the first identical reference and reports whether one was found.
            var index = list.IndexOfReference(item);
            if (index < 0)
            {
                return false;
            }

            list.RemoveAt(index);
            return true;
        }
    }
}
