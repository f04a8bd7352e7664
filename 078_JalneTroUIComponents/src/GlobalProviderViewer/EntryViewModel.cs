/*
 * Base for the entries of the global provider viewer. Each entry keeps a key, a local key and a
 * deleted flag that raise change notifications. Derived types supply the newest modification date,
 * the lower-cased user names and the lower-cased values. IsSearchMatch combines these to decide
 * whether an entry fits a search query, and ToString shows the key. Duplicating is left to derived
 * types, because the base throws NotSupportedException.
 */
using JalneTro.UI.Components.Infrastructure;
using JalneTro.UI.Resources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalneTro.UI.Components.GlobalProviderViewer
{
    public abstract class EntryViewModel : ChangeViewModel
    {
        public virtual string LocalKey
        {
            get => _localKey;
            set => RaisePropertyChanged(ref _localKey, value, nameof(LocalKey));
        }

        public virtual string Key
        {
            get => _key;
            set => RaisePropertyChanged(ref _key, value, nameof(Key));
        }


        public virtual bool Deleted
        {
            get => _deleted;
            set => RaisePropertyChanged(ref _deleted, value, nameof(Deleted));
        }

        public abstract DateTime NewestModifiedOnDate { get; }
        public abstract IEnumerable<string> AllCreatedAndModifiedByUsersLower { get; }
        public abstract IEnumerable<string> AllValuesLower { get; }

        /// <summary>
        /// Criteria are joined with OR, so any one of them is enough: the term is searched
        /// case-insensitively in Key and in every value, and the date and user filters can only add
        /// matches, never remove them. Example: Key "Header.Title" with term "title" matches even
        /// when the entry is older than the date filter. Key and the search term must not be null,
        /// since IndexOf is called on the one and with the other.
        /// </summary>
        internal bool IsSearchMatch(GlobalProviderConfigurationViewModel.SearchQuery searchQuery)
        {
            bool isMatch = false;
            isMatch = isMatch || (Key.IndexOf(searchQuery.SearchTerm, StringComparison.OrdinalIgnoreCase) >= 0 || AllValuesLower.Any(x => x.IndexOf(searchQuery.SearchTerm, StringComparison.OrdinalIgnoreCase) >= 0));
            if (searchQuery.ChangedSinceSearchDateTimeOrNull.HasValue)
            {
                // The comparison is strict, so an entry last modified exactly at the given time
                // does not match by date.
                isMatch = isMatch || (NewestModifiedOnDate > searchQuery.ChangedSinceSearchDateTimeOrNull.Value);
            }
            if (searchQuery.ChangedBySearchStringOrNull != null)
            {
                // Contains is case-sensitive, so the search string is lower-cased like the stored
                // user names.
                isMatch = isMatch || (AllCreatedAndModifiedByUsersLower.Any(x => x.Contains(searchQuery.ChangedBySearchStringOrNull.ToLowerInvariant())));
            }

            return isMatch;
        }

        /// <summary>
        /// Types that support copying override this, and calling it on any other entry throws.
        /// </summary>
        public virtual EntryViewModel CreateDuplicate(string nameOfDuplicate)
        {
            throw new NotSupportedException($"'{nameof(EntryViewModel)} {nameof(CreateDuplicate)}' is only implemented in '{nameof(GlobalConfigurationViewModel)}' and '{nameof(GlobalTranslationViewModel)}'.");
        }

        public override string ToString()
        {
            return Key;
        }

        private bool _isVisible = true;
        private bool _deleted;
        private string _key;
        private string _localKey;
    }
}
