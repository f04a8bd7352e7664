/*
 * Small LINQ-style helpers for the parser. They give a minimum or maximum with a fallback for
 * empty sequences, compare two sequences as sets regardless of order and duplicates, convert a
 * sequence to a set, and pick the element with the highest score.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalneTro.Server.RecipientAddresses.AddressParser
{
    public static class Extensions
    {
        public static int MaxOrDefault<T>(this IEnumerable<T> enumerable, Func<T, int> valueSelector, int defaultValue = 0)
        {
            // Any() is followed by Max/Min, so a lazy source is enumerated twice. Empty input
            // returns defaultValue instead of throwing.
            if (!enumerable.Any())
            {
                return defaultValue;
            }

            return enumerable.Max(valueSelector);
        }

        public static int MinOrDefault<T>(this IEnumerable<T> enumerable, Func<T, int> valueSelector, int defaultValue = 0)
        {
            if (!enumerable.Any())
            {
                return defaultValue;
            }

            return enumerable.Min(valueSelector);
        }

        public static bool SetEquals<T>(this IEnumerable<T> firstEnumerable, IEnumerable<T> secondEnumerable)
        {
            // Duplicates collapse in the HashSets, so [1, 1, 2] and [2, 1] compare equal. Equal
            // counts plus every first element being found in the second set means the sets have
            // the same members.
            var firstSet = new HashSet<T>(firstEnumerable);
            var secondSet = new HashSet<T>(secondEnumerable);
            return firstSet.Count == secondSet.Count && firstSet.All(t => secondSet.Contains(t));
        }

        public static ISet<T> ToSet<T>(this IEnumerable<T> enumerable)
        {
            return new HashSet<T>(enumerable);
        }

        public static T MaxElementOrDefault<T>(this IEnumerable<T> enumerable, Func<T, double> valueSelector)
        {
            var max = double.NegativeInfinity;
            var maxElement = default(T);

            foreach (var element in enumerable)
            {
                var value = valueSelector(element);
                // The strict > keeps the first element on ties. If the sequence is empty, or every
                // score is NaN or negative infinity, default(T) is returned.
                if (value > max)
                {
                    max = value;
                    maxElement = element;
                }
            }

            return maxElement;
        }
    }
}
