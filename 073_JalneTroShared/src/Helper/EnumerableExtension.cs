/*
 * Extension methods over sequences: locked enumeration through SafeEnumerable, zipping that pads
 * the shorter side with defaults, breadth-first recursive flattening, fan-out through several
 * selectors, a full outer join by key, null-tolerant concatenation, and a SingleOrDefault variant
 * that can tolerate several elements. The iterator methods do their work lazily while the result
 * is enumerated, and they restart on each new enumeration.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalneTro.Shared.Helper
{
    /// <summary>
    /// The enumerable extension can be used to lock the enumeration of a sequence so that it can only be done from one thread
    /// </summary>
    public static class EnumerableExtension
    {
        public static IEnumerable<T> AsLocked<T>(this IEnumerable<T> ie, object @lock)
        {
            // The lock is taken only when the result's enumerator is created and released when it
            // is disposed, so use foreach or dispose the enumerator on the same thread.
            return new SafeEnumerable<T>(ie, @lock);
        }

        public static IEnumerable<(T1 Left, T2 Right)> ZipWithDefault<T1, T2>(this IEnumerable<T1> left, IEnumerable<T2> right)
        {
            using var leftEnumerator = left.GetEnumerator();
            using var rightEnumerator = right.GetEnumerator();

            bool leftHasNext;
            bool rightHasNext;
            // The non-short-circuit | advances both enumerators every round, so the loop runs
            // while either side has items: [1,2,3] zipped with ["a"] yields (1,"a"), (2,null),
            // (3,null).
            while ((leftHasNext = leftEnumerator.MoveNext()) | (rightHasNext = rightEnumerator.MoveNext()))
            {
                var leftElement = leftHasNext ? leftEnumerator.Current : default;
                var rightElement = rightHasNext ? rightEnumerator.Current : default(T2);

                yield return (leftElement, rightElement);
            }
        }
        /// <summary>
        /// SelectManyRecursive implementation from https://stackoverflow.com/a/34221365
        /// </summary>
        /// <remarks>
        /// Please note: This method does not terminate if the chaining tree contains loops!
        /// </remarks>
        /// <example>
        /// var source = new List<Type>() { typeof(MyTest) };
        /// IEnumerable<Type> recursiveProperties = source.SelectManyRecursive(type => type.GetProperties().Where(p => p.DeclaringType != typeof(System.Object)).Select(p => p.PropertyType));
        /// </example>
        public static IEnumerable<T> SelectManyRecursive<T>(this IEnumerable<T> source, Func<T, IEnumerable<T>> nextLevelSelector)
        {
            // The source is copied once, then walked level by level: every item of one level is
            // yielded before any item of the next, so the order is breadth-first.
            var currentLevel = new List<T>(source);
            var nextLevel = new List<T>();
            while (currentLevel.Count > 0)
            {
                // AddRange runs the selector for the whole current level before that level's items
                // are yielded; a null from the selector counts as no children.
                nextLevel.AddRange(currentLevel.SelectMany(arg => nextLevelSelector(arg) ?? Enumerable.Empty<T>()));
                foreach (T item in currentLevel)
                {
                    yield return item;
                }
                currentLevel.Clear();
                currentLevel.AddRange(nextLevel);
                nextLevel.Clear();
            }
        }

        public static IEnumerable<TOut> SelectMultiple<TIn, TOut>(this IEnumerable<TIn> source, params Func<TIn, TOut>[] selectors)
        {
            // Items are the outer loop and selectors the inner one: items [a, b] with selectors
            // [f, g] yield f(a), g(a), f(b), g(b).
            foreach (var item in source)
                foreach (var selector in selectors)
                    yield return selector(item);
        }

        public static IEnumerable<(TLeft Left, TRight Right)> FullOuterJoin<TLeft, TRight, TKey>(this IEnumerable<TLeft> left, IEnumerable<TRight> right, Func<TLeft, TKey> leftKeySelector, Func<TRight, TKey> rightKeySelector)
        {
            // A null side counts as empty; the left side is materialized once so it can feed both
            // the lookup and the set of unmatched elements.
            var leftList = left?.ToList() ?? new List<TLeft>(0);
            // Being a set, equal left elements collapse here, so an unmatched left value that
            // occurs twice is reported once at the end.
            var remainingList = new HashSet<TLeft>(leftList);
            var leftLookup = leftList.ToLookup(leftKeySelector);
            foreach (var rightElement in right ?? Array.Empty<TRight>())
            {
                var found = false;
                var rightKey = rightKeySelector(rightElement);
                foreach (var leftElement in leftLookup[rightKey])
                {
                    yield return (leftElement, rightElement);
                    found = true;
                    remainingList.Remove(leftElement);
                }

                if (!found)
                {
                    yield return (default(TLeft), rightElement);
                }
            }

            // Left elements that no right key matched come last, in the set's iteration order,
            // paired with default(TRight).
            foreach (var leftElement in remainingList)
            {
                yield return (leftElement, default(TRight));
            }
        }

        public static IEnumerable<T> ConcatEmptyIfNull<T>(this IEnumerable<T> enumerable, IEnumerable<T> other)
        {
            enumerable = enumerable ?? Array.Empty<T>();
            other = other ?? Array.Empty<T>();

            return enumerable.Concat(other);
        }

        /// <summary>
        /// Like Enumerable.SingleOrDefault, but with defaultOnMultiple set, more than one element
        /// gives defaultValue instead of throwing. No element gives defaultValue as well.
        /// </summary>
        public static T SingleOrDefault<T>(this IEnumerable<T> source, bool defaultOnMultiple, T defaultValue = default)
        {
            using (var enumerator = source.GetEnumerator())
            {
                // At most two elements are read, so a long sequence is not walked further once a
                // second element is found.
                if (!enumerator.MoveNext())
                {
                    return defaultValue;
                }

                var single = enumerator.Current;
                if (!enumerator.MoveNext())
                {
                    return single;
                }

                if (defaultOnMultiple)
                {
                    return defaultValue;
                }

                throw new InvalidOperationException("Sequence contains more than one element");
            }
        }
    }
}
