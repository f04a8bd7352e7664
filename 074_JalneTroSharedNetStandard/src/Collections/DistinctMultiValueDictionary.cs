/*
 * Stores a set of distinct values under each key, in the manner of a lookup. Each key maps to a
 * private Grouping that wraps a HashSet, so adding the same element twice under one key is
 * refused. A null key cannot go into the Dictionary, so its values are kept apart in a dedicated
 * grouping, and that grouping exists only when null keys are enabled. Add, RemoveValue, RemoveAll
 * and Clear keep a running element total in step with the groupings. They also delete a dictionary
 * entry once its grouping empties, so Contains and TryGet can judge presence by the entry alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace JalneTro.Shared.NetStandard.Collections
{
    /// <summary>
    /// Groupings held in the dictionary are never left empty. Add always fills a fresh one, and
    /// RemoveValue and RemoveAll drop the entry once it has no values.
    /// </summary>
    public class DistinctMultiValueDictionary<TKey, TElement> : IEnumerable<IGrouping<TKey, TElement>>, ILookup<TKey, TElement>
    {
        private readonly Dictionary<TKey, Grouping> _dictionary = new Dictionary<TKey, Grouping>();
        /// <summary>
        /// Stays null when null keys are disabled; every path that touches it first checks
        /// IsKeyNull or KeyIsNullable.
        /// </summary>
        private readonly Grouping _nullGrouping;
        /// <summary>
        /// Sum of element counts across all groupings, the null one included; it is not the number
        /// of keys.
        /// </summary>
        private int _totalItemCount;

        public DistinctMultiValueDictionary()
            : this(true)
        {
        }

        public DistinctMultiValueDictionary(bool allowNullKeys)
        {
            var keyType = typeof(TKey);
            // Nulls are accepted only for reference types and Nullable<T>; for int, for example,
            // this is false even when allowNullKeys is true.
            KeyIsNullable = allowNullKeys && (!keyType.IsValueType || Nullable.GetUnderlyingType(keyType) != null);
            if (KeyIsNullable)
            {
                _nullGrouping = new Grouping(default(TKey));
            }
        }

        /// <summary>
        /// An unknown non-null key throws KeyNotFoundException from the dictionary. The null key
        /// returns its grouping even when it is empty.
        /// </summary>
        public IEnumerable<TElement> this[TKey key] => !IsKeyNull(key) ? _dictionary[key] : _nullGrouping;

        private bool IsKeyNull(TKey key)
        {
            // The KeyIsNullable check keeps default values of non-nullable keys, such as 0 for
            // int, from being routed to the null grouping.
            return KeyIsNullable && EqualityComparer<TKey>.Default.Equals(key, default(TKey));
        }

        public int Count => _totalItemCount;

        public bool Contains(TKey key)
        {
            if (KeyIsNullable && IsKeyNull(key))
            {
                // The null grouping always exists here, so presence means it holds at least one
                // value.
                return _nullGrouping.Count > 0;
            }
            return _dictionary.ContainsKey(key);
        }

        public IEnumerator<IGrouping<TKey, TElement>> GetEnumerator()
        {
            // The null grouping is yielded last, and only when it is non-empty, which matches what
            // Contains reports.
            return KeyIsNullable && _nullGrouping.Count > 0
                       ? _dictionary.Values.Concat(new[] {_nullGrouping}).GetEnumerator()
                       : (IEnumerator<IGrouping<TKey, TElement>>)_dictionary.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public bool TryGet(TKey key, out IGrouping<TKey, TElement> result)
        {
            if (IsKeyNull(key))
            {
                if (_nullGrouping.Count > 0)
                {
                    result = _nullGrouping;
                    return true;
                }
            }
            else
            {
                Grouping entry;
                if (_dictionary.TryGetValue(key, out entry))
                {
                    result = entry;
                    return true;
                }
            }
            // Reached for an unknown key, and for the null key when its grouping is empty.
            result = null;
            return false;
        }

        public void Clear()
        {
            _dictionary.Clear();
            // The null-conditional is needed because the grouping exists only when KeyIsNullable
            // is true.
            _nullGrouping?.Clear();
            _totalItemCount = 0;
        }

        public bool RemoveValue(TKey key, TElement element)
        {
            var result = false;
            if (IsKeyNull(key))
            {
                result = _nullGrouping.Remove(element);
            }
            else
            {
                Grouping entry;
                result = _dictionary.TryGetValue(key, out entry);
                if (result)
                {
                    result = entry.Remove(element);
                    // Once the last value is gone the key is removed as well. Its result is true
                    // because the entry was just found, so the total still drops by exactly one.
                    if (result && entry.Count == 0)
                    {
                        result = _dictionary.Remove(key);
                    }
                }
            }
            if (result)
            {
                _totalItemCount--;
            }
            return result;
        }

        public bool Add(TKey key, TElement element)
        {
            bool result;
            if (IsKeyNull(key))
            {
                result = _nullGrouping.Add(element);
            }
            else
            {
                // A new grouping is always empty, so the Add below succeeds for a fresh key.
                if (!_dictionary.ContainsKey(key))
                {
                    _dictionary[key] = new Grouping(key);
                }
                // HashSet.Add returns false for a duplicate. For example, Add("a",1) gives true
                // with Count 1, a second Add("a",1) gives false with Count still 1, and Add("a",2)
                // gives true with Count 2.
                result = _dictionary[key].Add(element);
            }
            if (result)
            {
                _totalItemCount++;
            }
            return result;
        }

        public bool RemoveAll(TKey key)
        {
            if (IsKeyNull(key))
            {
                // The count must be subtracted before Clear empties the grouping. The return value
                // is true only if something was actually removed.
                _totalItemCount -= _nullGrouping.Count;
                var result = _nullGrouping.Count > 0;
                _nullGrouping.Clear();
                return result;
            }
            else
            {
                if (_dictionary.ContainsKey(key))
                {
                    // The whole grouping size is subtracted, since every value under the key goes
                    // at once.
                    _totalItemCount -= _dictionary[key].Count;
                    return _dictionary.Remove(key);
                }
                return false;
            }
        }

        public IEnumerable<TElement> Values =>
            !KeyIsNullable ? _dictionary.SelectMany(g => g.Value) : _dictionary.SelectMany(g => g.Value).Concat(_nullGrouping);

        public bool KeyIsNullable { get; }

        /// <summary>
        /// Forwards set operations to a HashSet that uses the default comparer for TElement. The
        /// outer class calls the internal Add so it can read whether the element was new.
        /// </summary>
        private class Grouping : IGrouping<TKey, TElement>, ISet<TElement>
        {
            private readonly HashSet<TElement> _backingSet;

            public Grouping(TKey key)
            {
                Key = key;
                _backingSet = new HashSet<TElement>();
            }

            public TKey Key { get; }

            #region Set functions

            public int Count => _backingSet.Count;

            public bool IsReadOnly => ((ICollection<TElement>)_backingSet).IsReadOnly;

            public void Clear()
            {
                _backingSet.Clear();
            }

            public bool Contains(TElement item)
            {
                return _backingSet.Contains(item);
            }

            public void CopyTo(TElement[] array, int arrayIndex)
            {
                _backingSet.CopyTo(array, arrayIndex);
            }

            public void ExceptWith(IEnumerable<TElement> other)
            {
                _backingSet.ExceptWith(other);
            }

            public IEnumerator<TElement> GetEnumerator()
            {
                return _backingSet.GetEnumerator();
            }

            public void IntersectWith(IEnumerable<TElement> other)
            {
                _backingSet.IntersectWith(other);
            }

            public bool IsProperSubsetOf(IEnumerable<TElement> other)
            {
                return _backingSet.IsProperSubsetOf(other);
            }

            public bool IsProperSupersetOf(IEnumerable<TElement> other)
            {
                return _backingSet.IsProperSupersetOf(other);
            }

            public bool IsSubsetOf(IEnumerable<TElement> other)
            {
                return _backingSet.IsSubsetOf(other);
            }

            public bool IsSupersetOf(IEnumerable<TElement> other)
            {
                return _backingSet.IsSupersetOf(other);
            }

            public bool Overlaps(IEnumerable<TElement> other)
            {
                return _backingSet.Overlaps(other);
            }

            public bool Remove(TElement item)
            {
                return _backingSet.Remove(item);
            }

            public bool SetEquals(IEnumerable<TElement> other)
            {
                return _backingSet.SetEquals(other);
            }

            public void SymmetricExceptWith(IEnumerable<TElement> other)
            {
                _backingSet.SymmetricExceptWith(other);
            }

            public void UnionWith(IEnumerable<TElement> other)
            {
                _backingSet.UnionWith(other);
            }

            internal bool Add(TElement element)
            {
                return _backingSet.Add(element);
            }


            bool ISet<TElement>.Add(TElement item)
            {
                return _backingSet.Add(item);
            }

            /// <summary>
            /// ICollection.Add has no return value, so the duplicate result from the HashSet is
            /// discarded here.
            /// </summary>
            void ICollection<TElement>.Add(TElement item)
            {
                _backingSet.Add(item);
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return _backingSet.GetEnumerator();
            }

            #endregion
        }
    }
}
