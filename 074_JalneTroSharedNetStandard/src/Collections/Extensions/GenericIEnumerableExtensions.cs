using System;
using System.Collections.Generic;
using System.Linq;

namespace JalneTro.Shared.NetStandard.Collections.Extensions
{
    /// <summary>
    ///     Provides a number of extension methods for <see cref="IEnumerable{T}"/>.
    /// </summary>
    public static class GenericIEnumerableExtensions
    {
        /// <summary>
        ///     Runs the action for every item.
        /// </summary>
        /// <typeparam name="T"> The item type. </typeparam>
        /// <param name="enumerable"> The enumerable. </param>
        /// <param name="action"> The action. </param>
        public static void ForEach<T>(this IEnumerable<T> enumerable, Action<T> action)
        {
            foreach (var item in enumerable)
            {
                action(item);
            }
        }

        /// <summary>
        ///     Adds all items to the collection.
        /// </summary>
        /// <typeparam name="T"> The item type. </typeparam>
        /// <param name="collection"> The collection. </param>
        /// <param name="items"> The items to add. </param>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }

        /// <summary>
        ///     Returns the distinct items as a set.
        /// </summary>
        /// <typeparam name="T"> The item type. </typeparam>
        /// <param name="enumerable"> The enumerable. </param>
        /// <returns> The set. </returns>
        public static ISet<T> ToSet<T>(this IEnumerable<T> enumerable)
        {
            return new HashSet<T>(enumerable);
        }

        /// <summary>
        ///     Pairs the items of both sequences by position, e.g. [a, b] and [1, 2] give (a, 1), (b, 2).
        /// </summary>
        /// <param name="first"> The first sequence. </param>
        /// <param name="second"> The second sequence. </param>
        /// <param name="requireSameLength"> Whether sequences of different length throw; otherwise the pairs end with the shorter one. </param>
        /// <returns> The pairs. </returns>
        public static IEnumerable<Tuple<T1, T2>> TupleZip<T1, T2>(this IEnumerable<T1> first, IEnumerable<T2> second, bool requireSameLength)
        {
            using (var firstEnumerator = first.GetEnumerator())
            using (var secondEnumerator = second.GetEnumerator())
            {
                while (true)
                {
                    var hasFirst = firstEnumerator.MoveNext();
                    var hasSecond = secondEnumerator.MoveNext();
                    if (hasFirst && hasSecond)
                    {
                        yield return Tuple.Create(firstEnumerator.Current, secondEnumerator.Current);
                        continue;
                    }

                    if (requireSameLength && hasFirst != hasSecond)
                    {
                        throw new InvalidOperationException("The sequences differ in length.");
                    }

                    yield break;
                }
            }
        }

        /// <summary>
        ///     Returns every combination of one item from each sequence, e.g. [a], [1, 2], [x] give (a, 1, x), (a, 2, x).
        /// </summary>
        public static IEnumerable<Tuple<T1, T2, T3>> Cartesian<T1, T2, T3>(this IEnumerable<T1> first, IEnumerable<T2> second, IEnumerable<T3> third)
        {
            return from a in first
                   from b in second
                   from c in third
                   select Tuple.Create(a, b, c);
        }

        /// <summary>
        ///     Pairs each item with its zero-based position.
        /// </summary>
        public static IEnumerable<Tuple<T, int>> WithIndex<T>(this IEnumerable<T> enumerable)
        {
            return enumerable.Select((item, index) => Tuple.Create(item, index));
        }

        /// <summary>
        ///     Whether the value occurs more than once in the sequence.
        /// </summary>
        public static bool IsDuplicate<T>(this IEnumerable<T> enumerable, T value)
        {
            var comparer = EqualityComparer<T>.Default;
            return enumerable.Count(item => comparer.Equals(item, value)) > 1;
        }

        /// <summary>
        ///     Like ToDictionary, but an item whose key is already present is skipped, so the first
        ///     item per key is kept.
        /// </summary>
        public static Dictionary<TKey, TSource> ToDictionaryIgnoreDuplicates<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            return source.ToDictionaryIgnoreDuplicates(keySelector, item => item);
        }

        /// <summary>
        ///     Like ToDictionary, but an item whose key is already present is skipped, so the first
        ///     item per key is kept.
        /// </summary>
        public static Dictionary<TKey, TValue> ToDictionaryIgnoreDuplicates<TSource, TKey, TValue>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TSource, TValue> valueSelector)
        {
            var result = new Dictionary<TKey, TValue>();
            foreach (var item in source)
            {
                var key = keySelector(item);
                if (!result.ContainsKey(key))
                {
                    result.Add(key, valueSelector(item));
                }
            }

            return result;
        }

        /// <summary>
        ///     Like ToDictionary, but the result is sorted by key. A repeated key throws.
        /// </summary>
        public static SortedDictionary<TKey, TValue> ToSortedDictionary<TSource, TKey, TValue>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TSource, TValue> valueSelector)
        {
            var result = new SortedDictionary<TKey, TValue>();
            foreach (var item in source)
            {
                result.Add(keySelector(item), valueSelector(item));
            }

            return result;
        }
    }
}
