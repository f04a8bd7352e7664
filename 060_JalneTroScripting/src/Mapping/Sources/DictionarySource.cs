/*
 * Mapping source backed by a caller's dictionary; lookups go straight to it, so key matching
 * follows that dictionary's comparer.
 */
using System.Collections.Generic;

namespace JalneTro.Scripting.Mapping.Sources
{
    public class DictionarySource : IMappingSource
    {
        private readonly IDictionary<string, object> _dictionary;

        public DictionarySource(IDictionary<string, object> dictionary)
        {
            this._dictionary = dictionary;
        }

        public bool TryGetValue(string sourceKey, out object value)
        {
            return _dictionary.TryGetValue(sourceKey, out value);
        }
    }
}
