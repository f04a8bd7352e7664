using System;
using System.Collections.Generic;
using System.Linq;

namespace JalneTro.Shared.Helper
{
    /// <summary>
    /// Set of words that can be searched by prefix, e.g. for auto-text names. Words are compared
    /// ordinally, so callers pass lower-case words and prefixes.
    /// </summary>
    public class PrefixTree
    {
        private readonly SortedSet<string> words = new SortedSet<string>(StringComparer.Ordinal);

        /// <summary>
        /// Adding a word that is already present changes nothing.
        /// </summary>
        public void Add(string word)
        {
            words.Add(word);
        }

        public void Remove(string word)
        {
            words.Remove(word);
        }

        /// <summary>
        /// All words starting with the prefix, in ordinal order; the prefix itself is included
        /// when it was added as a word.
        /// </summary>
        public IEnumerable<string> GetMatchingWords(string prefix)
        {
            // In ordinal order all words with the prefix follow each other, starting at the first
            // word not below the prefix.
            return words.Where(w => string.CompareOrdinal(w, prefix) >= 0)
                .TakeWhile(w => w.StartsWith(prefix, StringComparison.Ordinal))
                .ToList();
        }
    }
}
