using System.Collections.Generic;

namespace System
{
    /// <summary>
    /// Enumerable extensions the framework lacks
    /// </summary>
    public static class Enumerables
    {
        /// <summary>
        /// The items in order, leaving out each item whose key an earlier item has
        /// </summary>
        public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> items, Func<T, TKey> key)
        {
            HashSet<TKey> seen = new HashSet<TKey>();
            foreach (T item in items)
            {
                if (seen.Add(key(item)))
                {
                    yield return item;
                }
            }
        }
    }
}
