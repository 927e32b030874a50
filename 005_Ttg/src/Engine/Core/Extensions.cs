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
    }
}
