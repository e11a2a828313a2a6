/*
 * The game's small LINQ helper: the query operators its files call, each handing off to
 * System.Linq.
 */
using System;
using System.Collections.Generic;

namespace LinqTools
{
    /// <summary>
    /// Each method calls its System.Linq counterpart explicitly by full name; a bare call inside
    /// this class would resolve back to these extensions and recurse.
    /// </summary>
    public static class Enumerable
    {
        /// <summary>
        /// Copies the items at call time, so later changes to the source don't reach the list.
        /// </summary>
        public static List<TSource> ToList<TSource>(this IEnumerable<TSource> source)
        {
            return System.Linq.Enumerable.ToList(source);
        }

        /// <summary>
        /// Deferred: the predicate runs only when the result is enumerated.
        /// </summary>
        public static IEnumerable<TSource> Where<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
        {
            return System.Linq.Enumerable.Where(source, predicate);
        }

        /// <summary>
        /// Deferred and stable: items with equal keys keep their source order.
        /// </summary>
        public static IEnumerable<TSource> OrderByDescending<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            return System.Linq.Enumerable.OrderByDescending(source, keySelector);
        }

        /// <summary>
        /// Throws InvalidOperationException on an empty sequence.
        /// </summary>
        public static TSource First<TSource>(this IEnumerable<TSource> source)
        {
            return System.Linq.Enumerable.First(source);
        }

        public static TSource First<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
        {
            return System.Linq.Enumerable.First(source, predicate);
        }

        /// <summary>
        /// Returns default(TSource), null for reference types, when nothing matches.
        /// </summary>
        public static TSource FirstOrDefault<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
        {
            return System.Linq.Enumerable.FirstOrDefault(source, predicate);
        }

        /// <summary>
        /// Throws when more than one item matches, not only when none does.
        /// </summary>
        public static TSource SingleOrDefault<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
        {
            return System.Linq.Enumerable.SingleOrDefault(source, predicate);
        }

        /// <summary>
        /// Compares with the default equality comparer.
        /// </summary>
        public static bool Contains<TSource>(this IEnumerable<TSource> source, TSource value)
        {
            return System.Linq.Enumerable.Contains(source, value);
        }
    }
}
