/*
 * Holds one translation key as a set of per-language entries. It links each entry to the entries
 * it inherits from, and passes key, local key and deletion state down to every entry. It also
 * gathers dates, users and values across all entries. When an entry's Value changes, every entry
 * refreshes its empty watermark and the defined-language count is re-announced. If no language is
 * then set, the default language's entry, or its neutral parent's entry, is marked as actively set
 * empty.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using JalneTro.Shared;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Collections.Extensions;

namespace JalneTro.UI.Components.GlobalProviderViewer
{
    public class GlobalTranslationViewModel : EntryViewModel

    {
        /// <summary>
        /// Entries is assigned before Key and LocalKey because their setters only forward to
        /// entries when Entries is non-null. Changed is cleared last, after those setters have run,
        /// so a new model starts unchanged.
        /// </summary>
        public GlobalTranslationViewModel(string key, string localKey, IEnumerable<GlobalTranslationLanguageEntryViewModel> entries)
        {
            Entries = this.TrackCollection(new ItemObservableCollection<GlobalTranslationLanguageEntryViewModel>(entries));
            Entries.ItemPropertyChanged += Entries_ItemPropertyChanged;
            SetEntryToInheritFromProperties();
            Key = key;
            LocalKey = localKey;
            Changed = false;
        }

        private void SetEntryToInheritFromProperties()
        {
            // ToDictionary needs each Language to occur at most once among the entries and throws
            // on a duplicate.
            var cahedEntries = Entries.ToDictionary(x => x.Language);
            foreach (var entry in Entries)
            {
                // Each inherit link is looked up only when the language names a source, so entries
                // without a source keep their existing link.
                if (entry.Language.DocumentLanguageToInheritFrom != null)
                {
                    entry.EntryToInheritFromDocumentLanguage = cahedEntries.GetOrDefault(entry.Language.DocumentLanguageToInheritFrom);
                }
                if (entry.Language.UiLanguageToInheritFrom != null)
                {
                    entry.EntryToInheritFromUiLanguage = cahedEntries.GetOrDefault(entry.Language.UiLanguageToInheritFrom);
                }
            }
        }

        private void Entries_ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Value changes are acted on. Changes to any other property of an entry are
            // ignored here.
            if (e.PropertyName is "Value")
            {
                foreach (var entry in Entries)
                {
                    entry.RaiseEmptyWatermarkChanged();
                }
                RaisePropertyChanged(nameof(DefinedLanguagesCount));
                if (DefinedLanguagesCount == 0)
                {
                    ActivelySetDefaultLanguageEmpty();
                }
            }
        }

        public void ActivelySetDefaultLanguageEmpty()
        {
            // Single throws unless exactly one entry belongs to the default document language.
            var defaultEntry = Entries.Where(x => x.Language.IsDefaultDocumentLanguage).Single();
            var cultureInfo = defaultEntry.Language.CultureInfo;
            var setTranslation = defaultEntry;
            // For a specific culture such as de-DE, Parent is the neutral de. If an entry with
            // de's LCID exists, that entry is marked instead of the de-DE entry. A neutral default
            // culture always marks its own entry.
            if (!defaultEntry.Language.CultureInfo.IsNeutralCulture)
            {
                var entryForSpecyficCulture = Entries.SingleOrDefault(x => x.LCID == cultureInfo.Parent.LCID);
                if (entryForSpecyficCulture != null)
                {
                    setTranslation = entryForSpecyficCulture;
                }
            }
            setTranslation.IsActivelySetEmpty = true;
        }

        public ItemObservableCollection<GlobalTranslationLanguageEntryViewModel> Entries { get; }

        /// <summary>
        /// Re-evaluated on every read by calling IsSet on each entry.
        /// </summary>
        public int DefinedLanguagesCount => Entries.Count(l => l.IsSet());

        public override bool Deleted
        {
            get { return base.Deleted; }
            set
            {
                base.Deleted = value;
                // Deleting or restoring the key applies the same flag to every language entry.
                foreach (var entry in Entries)
                {
                    entry.Deleted = value;
                }
            }
        }

        public override string LocalKey
        {
            get
            {
                return base.LocalKey;
            }
            set
            {
                base.LocalKey = value;
                if (Entries != null)
                {
                    foreach (var entry in Entries)
                    {
                        entry.LocalKey = value;
                    }
                }
            }
        }

        public override string Key
        {
            get
            {
                return base.Key;
            }
            set
            {
                base.Key = value;
                if (Entries != null)
                {
                    foreach (var entry in Entries)
                    {
                        entry.Key = value;
                    }
                }
            }
        }

        /// <summary>
        /// Entries with no ModifiedOn count as DateTime.MinValue. Max throws if there are no
        /// entries.
        /// </summary>
        public override System.DateTime NewestModifiedOnDate => Entries.Select(x => x.ModifiedOn ?? System.DateTime.MinValue).Max();
        public override IEnumerable<string> AllCreatedAndModifiedByUsersLower => Entries.SelectMany(x => x.AllCreatedAndModifiedByUsersLower);
        public override IEnumerable<string> AllValuesLower => Entries.SelectMany(x => x.AllValuesLower);

        public override EntryViewModel CreateDuplicate(string nameOfDuplicate)
        {
            var localKey = GlobalConfigurationController.GetLocalKey(nameOfDuplicate);
            // The local key is derived from the new name. Each entry is duplicated, and the copy
            // is flagged Changed so it registers as an edit.
            var duplicate = new GlobalTranslationViewModel(nameOfDuplicate, localKey, Entries.Select(entry => entry.CreateDuplicate()))
            {
                Changed = true,
            };
            return duplicate;
        }

        public override string ToString()
        {
            return Key;
        }
    }
}
