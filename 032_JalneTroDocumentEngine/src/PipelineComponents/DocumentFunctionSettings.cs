/*
 * Keeps layered string settings: one global layer, plus one layer per document function keyed by
 * the function id as a string. GetViewFor hands each function an IDictionary view that reads the
 * global layer first and falls back to the function's own layer. All writes and removals through a
 * view go to the global layer only. Once AddViewFor has been called with a null key, those changes
 * are mirrored into the caller's dictionary. AddViewFor seeds a layer by copying entries, so it
 * should run before views are used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalneTro.Shared.DocumentFunction;

namespace JalneTro.DocumentEngine.PipelineComponents
{
    public class DocumentFunctionSettings
    {
        /// <summary>
        /// Outer key is the function id string, as produced by module.Id.ToString(); an inner
        /// dictionary is created on first write or seeding.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, string>> dfSettings;
        private readonly Dictionary<string, string> globalSettings;

        /// <summary>
        /// The caller's settings (IDocumentFunctionArgs.Settings) added as the global layer; global writes reach
        /// them too, so the caller reads what the document functions set.
        /// </summary>
        private IDictionary<string, string> callerSettings;

        public DocumentFunctionSettings()
        {
            this.dfSettings = new Dictionary<string, Dictionary<string, string>>();
            this.globalSettings = new Dictionary<string, string>();
        }

        public IDictionary<string, string> GetViewFor(IDocumentFunctionModule module)
        {
            // Pass the same string form of the id to AddViewFor, or the function's seeded layer
            // will not be found.
            return GetViewFor(module.Id.ToString());
        }

        private IDictionary<string, string> GetViewFor(string dfId)
        {
            // Each call returns a new view that copies nothing and reads the parent's dictionaries
            // live.
            return new DocumentFunctionSettingsView(dfId, this);
        }

        #region DocumentFunctionSettingsView

        private class DocumentFunctionSettingsView : IDictionary<string, string>
        {
            private string dfId;
            private DocumentFunctionSettings parent;

            public DocumentFunctionSettingsView(string dfId, DocumentFunctionSettings documentFunctionSettings)
            {
                this.dfId = dfId;
                this.parent = documentFunctionSettings;
            }

            public string this[string key]
            {
                get
                {
                    // The global value shadows the function value: with global "Lang"="de" and
                    // function "Lang"="en", the result is "de". A key missing from both layers
                    // returns null instead of throwing KeyNotFoundException.
                    return parent.GetValue(null, key) ?? parent.GetValue(dfId, key);
                }
                set
                {
                    // The setter writes only the global layer, so a value set through one
                    // function's view becomes visible to every view.
                    parent.SetValue(null, key, value);
                }
            }

            public int Count
            {
                get
                {
                    var settings = parent.dfSettings;

                    return parent.globalSettings.Count
                      + (settings.ContainsKey(dfId) ? settings[dfId].Count : 0);
                }
            }

            public bool IsReadOnly => false;

            public ICollection<string> Keys
            {
                get
                {
                    IEnumerable<string> keys = parent.globalSettings.Keys;
                    var settings = parent.dfSettings;

                    if (settings.ContainsKey(dfId))
                    {
                        keys = keys.Concat(settings[dfId].Keys);
                    }

                    // Distinct lists a key held in both layers once, and ToList returns a snapshot
                    // rather than a live collection.
                    return keys.Distinct().ToList();
                }
            }

            public ICollection<string> Values => ListValues().ToList();

            private IEnumerable<string> ListValues()
            {
                foreach (var key in Keys)
                {
                    // Each value goes through the indexer, so a key in both layers yields its
                    // global value.
                    yield return this[key];
                }
            }

            public void Add(KeyValuePair<string, string> item)
            {
                Add(item.Key, item.Value);
            }

            public void Add(string key, string value)
            {
                // Unlike Dictionary.Add, this overwrites an existing key instead of throwing.
                parent.SetValue(null, key, value);
            }

            public void Clear()
            {
                throw new NotSupportedException("Clearing all settings is not allowed nor possible.");
            }

            public bool Contains(KeyValuePair<string, string> item)
            {
                // The comparison uses the merged value, so a pair that matches only a shadowed
                // function-layer value returns false.
                return this[item.Key] == item.Value;
            }

            public bool ContainsKey(string key)
            {
                // A key whose value is null counts as absent.
                return this[key] != null;
            }

            public void CopyTo(KeyValuePair<string, string>[] array, int arrayIndex)
            {
                throw new NotSupportedException();
            }

            public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
            {
                foreach (var key in this.Keys)
                {
                    yield return new KeyValuePair<string, string>(key, this[key]);
                }
            }

            public bool Remove(KeyValuePair<string, string> item)
            {
                // Removes the pair only when the merged value matches, and then only from the
                // global layer.
                return Contains(item) && parent.RemoveValue(null, item.Key);
            }

            public bool Remove(string key)
            {
                // Only the global layer loses the key, so a key also held in the function layer
                // stays visible afterwards.
                return parent.RemoveValue(null, key);
            }

            public bool TryGetValue(string key, out string value)
            {
                value = this[key];
                return value != null;
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator();
            }

        }

        #endregion DocumentFunctionSettingsView

        private bool RemoveValue(string documentFunctionKey, string key)
        {
            if (documentFunctionKey == null)
            {
                // The caller's dictionary loses the key too, but the return value reflects only
                // the global layer.
                this.callerSettings?.Remove(key);
                return this.globalSettings.Remove(key);
            }

            Dictionary<string, string> dict;

            return this.dfSettings.TryGetValue(documentFunctionKey, out dict) && dict.Remove(key);
        }

        private string GetValue(string documentFunctionKey, string key)
        {
            string result = null;

            if (documentFunctionKey == null)
            {
                // A missing global key leaves result null.
                this.globalSettings.TryGetValue(key, out result);
            }
            else
            {
                Dictionary<string, string> dict;
                if (this.dfSettings.TryGetValue(documentFunctionKey, out dict) && dict.TryGetValue(key, out result))
                {
                    return result;
                }

                return null;
            }

            return result;
        }

        private void SetValue(string documentFunctionKey, string key, string value)
        {
            if (documentFunctionKey == null)
            {
                this.globalSettings[key] = value;
                if (this.callerSettings != null)
                {
                    // Mirroring global writes into the caller's dictionary lets the caller read
                    // what the document functions set.
                    this.callerSettings[key] = value;
                }

                return;
            }

            Dictionary<string, string> dict;

            if (!this.dfSettings.TryGetValue(documentFunctionKey, out dict))
            {
                // The inner dictionary is created on the first write for that function id.
                dict = this.dfSettings[documentFunctionKey] = new Dictionary<string, string>();
            }

            dict[key] = value;

        }

        /// <summary>
        /// A null documentFunctionKey seeds the global layer and remembers the dictionary by
        /// reference as callerSettings; any other key seeds that function's layer. A null
        /// dictionary is ignored. Entries are copied with Dictionary.Add, so seeding a key that the
        /// layer already holds throws ArgumentException.
        /// </summary>
        internal void AddViewFor(string documentFunctionKey, IDictionary<string, string> dictionary)
        {
            if (dictionary == null)
            {
                return;
            }

            Dictionary<string, string> dict;

            if (documentFunctionKey == null)
            {
                dict = this.globalSettings;
                this.callerSettings = dictionary;
            }
            else
            {
                if (!this.dfSettings.ContainsKey(documentFunctionKey))
                {
                    this.dfSettings[documentFunctionKey] = new Dictionary<string, string>();
                }

                dict = this.dfSettings[documentFunctionKey];
            }

            foreach (var item in dictionary)
            {
                dict.Add(item.Key, item.Value);
            }
        }
    }
}
