using System;
using System.Collections.Generic;

namespace JalneTro.Shared.NetStandard.Collections.Extensions
{
    /// <summary>
    ///     Provides a number of extension methods for <see cref="IDictionary{TKey, TValue}"/>.
    /// </summary>
    public static class IDictionaryExtensions
    {
        /// <summary>
        ///     Tries to remove a specific entry.
        /// </summary>
        /// <typeparam name="TKey"> Dictionary key type. </typeparam>
        /// <typeparam name="TValue"> Dictionary value type. </typeparam>
        /// <param name="dictionary"> The dictionary. </param>
        /// <param name="key"> The dictionary key. </param>
        /// <param name="value"> Value removed. </param>
        /// <returns> Whether something was removed from the dictionary. </returns>
        public static bool TryRemove<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, out TValue value)
        {
            // The value is read before removal because Remove on IDictionary reports only success,
            // not the removed value; on a missing key value is left as default.
            var result = dictionary.TryGetValue(key, out value);
            if (result)
            {
                // Runs only when the key was found, so a missing key leaves the dictionary
                // unchanged.
                dictionary.Remove(key);
            }

            return result;
        }

        /// <summary>
        ///     Returns the value of the key, or the default value when the key is missing.
        /// </summary>
        /// <typeparam name="TKey"> Dictionary key type. </typeparam>
        /// <typeparam name="TValue"> Dictionary value type. </typeparam>
        /// <param name="dictionary"> The dictionary. </param>
        /// <param name="key"> The dictionary key. </param>
        /// <returns> The value, or default(TValue). </returns>
        public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : default(TValue);
        }

        /// <summary>
        ///     Returns the value of the key; a missing key is first added with the value the factory creates.
        /// </summary>
        /// <typeparam name="TKey"> Dictionary key type. </typeparam>
        /// <typeparam name="TValue"> Dictionary value type. </typeparam>
        /// <param name="dictionary"> The dictionary. </param>
        /// <param name="key"> The dictionary key. </param>
        /// <param name="valueFactory"> Creates the value for a missing key. </param>
        /// <returns> The stored value. </returns>
        public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TKey, TValue> valueFactory)
        {
            TValue value;
            if (!dictionary.TryGetValue(key, out value))
            {
                value = valueFactory(key);
                dictionary.Add(key, value);
            }

            return value;
        }
    }
}