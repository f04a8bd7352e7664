/*
 * Builds a cached list of languages from the installed specific cultures, one entry per two-letter
 * ISO language name, and hands out a sorted copy on each call. The cache is static and kept across
 * calls, so every call rescans the cultures but only adds ids not seen before.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using JalneTro.Shared.Contact;

namespace JalneTro.Server.RecipientAddresses.ResourceProviders {
    /// <summary>Provide Languages based on global framework data.</summary>
    public static class LanguageProvider {
        private static readonly ObservableCollection<Language> languages = new ObservableCollection<Language>();
        private static readonly CultureInfo[] cultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures | CultureTypes.InstalledWin32Cultures);

        /// <summary> Returns the Languages list</summary>
        /// <returns>ObservableCollection of Languages</returns>
        public static ObservableCollection<Language> Get() {
            // The lock is held on the shared list itself while it is scanned, extended and copied.
            lock (languages) {
                foreach (var culture in cultures) {
                    // Skips neutral cultures and the invariant culture (LCID 127). Because entries
                    // are keyed by language only, the DisplayName comes from whichever culture of
                    // that language appears first in the array.
                    if (!culture.IsNeutralCulture && !(culture.LCID == 127) && !languages.Any(c => c.Id.Equals(culture.TwoLetterISOLanguageName))) {
                        languages.Add(new Language {
                                                       DisplayName = culture.DisplayName,
                                                       Name = culture.TwoLetterISOLanguageName,
                                                       Id = culture.TwoLetterISOLanguageName
                                                   });
                    }
                }

                // Returns a new sorted collection, so callers cannot change the cached list
                // through it.
                return new ObservableCollection<Language>(languages.OrderBy(e => e.DisplayName));
            }
        }
    }
}
