using System;
using System.Collections.Generic;
using System.Linq;

namespace JalneTro.Shared.NetStandard.Collections
{
    /// <summary>
    /// Dictionary that holds a list of values per key. Unlike <see cref="DistinctMultiValueDictionary{TKey, TElement}"/>
    /// the same value may be stored more than once under one key, and values keep the order in
    /// which they were added.
    /// </summary>
    public class MultiValueDictionary<TKey, TElement>
    {
        private readonly Dictionary<TKey, Grouping> _dictionary = new Dictionary<TKey, Grouping>();
        private readonly Grouping _nullGrouping;

        public MultiValueDictionary()
        {
            var keyType = typeof(TKey);
            // The null key is kept in this separate grouping because Dictionary cannot hold a
            // null key. It is emptied, never removed.
            KeyIsNullable = !keyType.IsValueType || Nullable.GetUnderlyingType(keyType) != null;
            if (KeyIsNullable)
            {
                _nullGrouping = new Grouping(default(TKey));
            }
        }

        /// <summary>
        /// A missing non-null key throws KeyNotFoundException, while the null key always returns
        /// its grouping, which may be empty.
        /// </summary>
        public IEnumerable<TElement> this[TKey key] => !IsKeyNull(key) ? _dictionary[key] : _nullGrouping;

        private bool IsKeyNull(TKey key)
        {
            return KeyIsNullable && EqualityComparer<TKey>.Default.Equals(key, default(TKey));
        }

        public bool KeyIsNullable { get; }

        /// <summary>
        /// Contains reports a key only while it has values.
        /// </summary>
        public bool Contains(TKey key)
        {
            if (IsKeyNull(key))
            {
                return _nullGrouping.Count > 0;
            }
            return _dictionary.ContainsKey(key);
        }

        public bool TryGet(TKey key, out IGrouping<TKey, TElement> result)
        {
            if (Contains(key))
            {
                result = IsKeyNull(key) ? _nullGrouping : _dictionary[key];
                return true;
            }
            result = null;
            return false;
        }

        /// <summary>
        /// Returns the values of the key, or an empty sequence for a key without values.
        /// </summary>
        public IEnumerable<TElement> GetOrEmpty(TKey key)
        {
            IGrouping<TKey, TElement> grouping;
            return TryGet(key, out grouping) ? grouping : Enumerable.Empty<TElement>();
        }

        public void Add(TKey key, TElement element)
        {
            if (IsKeyNull(key))
            {
                _nullGrouping.Add(element);
                return;
            }

            Grouping entry;
            if (!_dictionary.TryGetValue(key, out entry))
            {
                entry = new Grouping(key);
                _dictionary[key] = entry;
            }
            entry.Add(element);
        }

        /// <summary>
        /// Removes one occurrence of the element; a key whose last value goes is dropped.
        /// </summary>
        public bool RemoveValue(TKey key, TElement element)
        {
            if (IsKeyNull(key))
            {
                return _nullGrouping.Remove(element);
            }

            Grouping entry;
            if (!_dictionary.TryGetValue(key, out entry) || !entry.Remove(element))
            {
                return false;
            }
            if (entry.Count == 0)
            {
                _dictionary.Remove(key);
            }
            return true;
        }

        public bool RemoveAll(TKey key)
        {
            if (IsKeyNull(key))
            {
                var result = _nullGrouping.Count > 0;
                _nullGrouping.Clear();
                return result;
            }
            return _dictionary.Remove(key);
        }

        public void Clear()
        {
            _dictionary.Clear();
            _nullGrouping?.Clear();
        }

        /// <summary>
        /// All values, key by key; the values of the null key come last.
        /// </summary>
        public IEnumerable<TElement> Values =>
            !KeyIsNullable ? _dictionary.SelectMany(g => g.Value) : _dictionary.SelectMany(g => g.Value).Concat(_nullGrouping);

        /// <summary>
        /// Values under one key, in the order they were added.
        /// </summary>
        private class Grouping : List<TElement>, IGrouping<TKey, TElement>
        {
            public Grouping(TKey key)
            {
                Key = key;
            }

            public TKey Key { get; }
        }
    }
}
