using System.Collections.Generic;

namespace Jalbebex.Ttg.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Replaces the items of the collection by the given ones.
        /// </summary>
        public static void Fill<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            collection.Clear();
            foreach (T item in items)
            {
                collection.Add(item);
            }
        }

        /// <summary>
        /// Adds the given items to the end of the collection.
        /// </summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                collection.Add(item);
            }
        }
    }
}
