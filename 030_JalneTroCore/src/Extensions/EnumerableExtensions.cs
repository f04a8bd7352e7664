using System;
using System.Collections.Generic;
using System.Linq;

namespace JalneTro.Core.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The first element that matches, or a new one (which is not added to the source).
        /// </summary>
        public static T FirstOrNew<T>(this IEnumerable<T> source, Func<T, bool> predicate) where T : new()
        {
            return source.Where(predicate).DefaultIfEmpty(new T()).First();
        }

        /// <summary>
        /// The first element that matches, preferring those that match <paramref name="preferred"/>, or a new one.
        /// </summary>
        public static T FirstOrNew<T>(this IEnumerable<T> source, Func<T, bool> predicate, Func<T, bool> preferred) where T : new()
        {
            return source.Where(predicate).OrderBy(x => preferred(x) ? 0 : 1).DefaultIfEmpty(new T()).First();
        }
    }
}
