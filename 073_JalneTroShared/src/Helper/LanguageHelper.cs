using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using JalneTro.Shared.Resources;

namespace JalneTro.Shared.Helper
{
    /// <summary>
    /// This class encapsulates some mechanisms to work with languages, especially neutral and regional/specific ones.
    /// </summary>
    public static class LanguageHelper
    {
        /// <summary>
        /// Determines whether two languages are equal considering the culture (including multiples of regional variants such as en-US, en-UK, etc.)
        /// </summary>
        /// <param name="first">LCID-value of first language</param>
        /// <param name="second">LCID-value of second language</param>
        /// <returns>True, if both languages share the same neutral language.</returns>
        /// <remarks>Performs well if you need to compare a document's language to the customer's language. </remarks>
        public static bool EqualNeutralLanguages(int first, int second)
        {
            // Comparison is by neutral LCID, so en-US and en-GB compare equal, and a neutral
            // culture compares as itself. An LCID unknown to GetCultureInfo throws
            // CultureNotFoundException.
            return GetNeutralLanguage(first) == GetNeutralLanguage(second);
        }

        /// <summary>
        /// Gets a set of regional language (LCID-values) of the given language. Supports languages with multiple (of) variants such as (en-US, en-UK,...).
        /// If the language contains only one variant (de-CH), the set contains only the language.
        /// </summary>
        /// <param name="currentLanguage">The language to process</param>
        /// <returns>All regional languages. Also multiple variants of the language if they exist.</returns>
        public static IEnumerable<int> GetRegionalLanguages(int currentLanguage)
        {
            var language = CultureInfo.GetCultureInfo(currentLanguage);
            // Only one level up is taken: the Parent of a specific culture is taken to be its
            // neutral culture.
            var neutralLanguage = language.IsNeutralCulture ? language : language.Parent;

            // Lazy: all cultures are scanned again on each enumeration. Only direct children of
            // the neutral culture match, so the neutral culture itself is not in the set.
            return CultureInfo.GetCultures(CultureTypes.AllCultures).Where(x => x.Parent.Equals(neutralLanguage)).Select(y => y.LCID);
        }
        /// <summary>
        /// Gets the neutral language of a given language. For instance, returns the German language starting from "de-DE" or "de-CH". 
        /// </summary>
        /// <param name="currentLanguage">The language to process</param>
        /// <returns>Neutral language belonging to the given language</returns>
        public static int GetNeutralLanguage(int currentLanguage)
        {
            var language = CultureInfo.GetCultureInfo(currentLanguage);
            return language.IsNeutralCulture ? language.LCID : language.Parent.LCID;
        }
    }
}
