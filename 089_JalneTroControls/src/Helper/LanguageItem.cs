using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace JalneTro.Controls.Helper
{
    /// <summary>
    /// One language offered for selection: its culture, named among the others of the list, and
    /// whether it is the default.
    /// </summary>
    public class LanguageItem
    {
        public enum LanguageType
        {
            Ui,
            User,
            ResourceCulture
        }

        public LanguageItem(CultureInfoNamed culture, bool isDefault, bool isSingle, LanguageType type)
        {
            Culture = culture;
            IsDefault = isDefault;
            IsSingle = isSingle;
            Type = type;
        }

        public CultureInfoNamed Culture { get; }

        public bool IsDefault { get; }

        /// <summary>
        /// True when the item is the only language of its list.
        /// </summary>
        public bool IsSingle { get; }

        public LanguageType Type { get; }

        public override string ToString() => Culture.ToString();

        /// <summary>
        /// Creates one item per language, in the given order. Neutral cultures (e.g. "de") are left
        /// out unless includeNeutralCultures is set.
        /// </summary>
        public static IEnumerable<LanguageItem> CreateLanguageItems(IEnumerable<(CultureInfo language, bool isDefault)> languages, LanguageType type, bool includeNeutralCultures = false)
        {
            var list = languages.Where(l => includeNeutralCultures || !l.language.IsNeutralCulture).ToList();
            var languagesByParentLcid = list.Select(l => l.language).ToLookup(c => c.Parent.LCID);
            var isSingle = list.Count == 1;

            return list.Select(l => new LanguageItem(
                CultureInfoNamed.CreateAccountingForMultipleWithSameParent(l.language, languagesByParentLcid, includeNeutralCultures),
                l.isDefault, isSingle, type)).ToList();
        }
    }
}
