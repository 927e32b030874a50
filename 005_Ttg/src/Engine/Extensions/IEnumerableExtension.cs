using System;
using System.Collections.Generic;
using System.Linq;
using Jalbebex.Ttg.Engine.Diagnostics;

namespace Jalbebex.Ttg.Engine.Extensions
{
    /// <summary>
    /// Provides extension methods, which expand standard features of the <see cref="IEnumerable{T}"/> type.
    /// </summary>
    public static class IEnumerableExtension
    {
        #region Methods

        /// <summary>
        /// Fetches the second or if not exists the first element of a sequence, or a default value if no element is found.
        /// </summary>
        /// <typeparam name="T">Type of the elements within the sequence.</typeparam>
        /// <param name="self">Sequence to enumerate elements of.</param>
        /// <returns>The second element of a sequence or if not exists the first element of a sequence or default(T) if no element is found.</returns>
        public static T SecondOrFirstOrDefault<T>(this IEnumerable<T> self)
        {
            Release.Validate<ArgumentNullException>(self != null);
            // ToList reads the sequence exactly once, so lazy or one-shot sources are not
            // enumerated twice. An endless sequence never returns.
            var items = self.ToList();
            // For {a} this returns a, for {a, b, c} it returns b, and for an empty sequence
            // default(T).
            return items.Count >= 2 ? items[1] : items.FirstOrDefault();
        }

        #endregion
    }
}
