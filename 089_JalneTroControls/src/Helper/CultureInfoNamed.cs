using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace JalneTro.Controls.Helper
{
    /// <summary>
    /// A culture that knows whether another culture of the same language stands beside it in a
    /// list, and names itself accordingly: by its language only ("German") when it is the only one,
    /// with its region ("German (Switzerland)") when there are several, e.g. de-CH and de-DE.
    /// </summary>
    public class CultureInfoNamed : CultureInfo
    {
        private CultureInfoNamed(CultureInfo culture, bool otherWithSameParentExists)
            : base(culture.Name)
        {
            OtherWithSameParentExists = otherWithSameParentExists;
        }

        /// <summary>
        /// True when the list holds another culture with the same parent, or, where neutral
        /// cultures are part of the list, the parent itself.
        /// </summary>
        public bool OtherWithSameParentExists { get; }

        /// <summary>
        /// The language name, extended by the region only where the language alone is ambiguous.
        /// </summary>
        public string DisplayNameExtended => IsNeutralCulture || OtherWithSameParentExists ? DisplayName : Parent.DisplayName;

        public override string ToString() => DisplayNameExtended;

        /// <summary>
        /// Creates the culture as one of a list, given as a lookup of the list's cultures by their
        /// parent's LCID. With neutralCulturesIncluded, a specific culture whose neutral parent is
        /// in the list is named with its region, so that it does not read like the parent.
        /// </summary>
        public static CultureInfoNamed CreateAccountingForMultipleWithSameParent(CultureInfo culture, ILookup<int, CultureInfo> culturesByParentLcid, bool neutralCulturesIncluded)
        {
            var otherWithSameParentExists = culturesByParentLcid[culture.Parent.LCID].Any(c => c.LCID != culture.LCID)
                || (neutralCulturesIncluded && !culture.IsNeutralCulture
                    && culturesByParentLcid[culture.Parent.Parent.LCID].Any(c => c.LCID == culture.Parent.LCID));

            return new CultureInfoNamed(culture, otherWithSameParentExists);
        }

        /// <summary>
        /// Creates the named cultures of a list, in the list's order.
        /// </summary>
        public static IEnumerable<CultureInfoNamed> CreateCollectionAccountingForMultipleWithSameParent(IEnumerable<CultureInfo> cultures)
        {
            var list = cultures.ToList();
            var culturesByParentLcid = list.ToLookup(c => c.Parent.LCID);
            return list.Select(c => CreateAccountingForMultipleWithSameParent(c, culturesByParentLcid, false)).ToList();
        }

        /// <summary>
        /// Turns LCIDs into the display names of the known cultures, in the order of the cultures
        /// it was built from; LCIDs of other cultures are left out.
        /// </summary>
        public class LcidsToOrderedDisplayNamesConverter
        {
            private readonly List<CultureInfoNamed> cultures;

            public LcidsToOrderedDisplayNamesConverter(IEnumerable<CultureInfoNamed> cultures)
            {
                this.cultures = cultures.ToList();
            }

            public IEnumerable<string> GetOrderedDisplayNames(IEnumerable<int> lcids)
            {
                var wanted = new HashSet<int>(lcids);
                return cultures.Where(c => wanted.Contains(c.LCID)).Select(c => c.DisplayNameExtended).ToList();
            }
        }
    }
}
