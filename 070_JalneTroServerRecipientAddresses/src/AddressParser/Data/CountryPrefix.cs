/*
 * Recognises countries in address text by matching lowercased strings against lookup tables built
 * from the RegionInfo of every specific .NET culture. Initialize fills seven dictionaries once
 * under a lock, and both queries call it first, so callers need no setup. HasPrefix tests the
 * first word of a value as a two- or three-letter code and hands back the rest. IsCountryName
 * tests the whole value against region and country names.
 */
using JalneTro.Shared.Helper;

namespace JalneTro.Server.RecipientAddresses.AddressParser.Data
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using JalneTro.Shared.NetStandard.Collections.Extensions;

    public static class CountryPrefix
    {
        private static readonly object s_lockObj = new object();
        /// <summary>
        /// Checked before and after the lock is taken. It is set only after every dictionary is
        /// filled, so later calls skip the lock.
        /// </summary>
        private static volatile bool s_initialized = false;
        /// <summary>
        /// Word breaks for splitting off a prefix: each whitespace character below code 250, such
        /// as space, tab, newline and non-breaking space, plus hyphen, slash, colon and period.
        /// </summary>
        private static readonly char[] s_prefixSplitters = Enumerable.Range(0, 250).Select(c => (char)c).Where(c => char.IsWhiteSpace(c)).Concat(new[] { '-', '/', ':', '.' }).ToArray();
        private static readonly Dictionary<string, RegionInfo> s_infosByName = new Dictionary<string, RegionInfo>();
        private static readonly Dictionary<string, RegionInfo> s_infosByNativeName = new Dictionary<string, RegionInfo>();
        private static readonly Dictionary<string, RegionInfo> s_infosByEnglishName = new Dictionary<string, RegionInfo>();
        private static readonly Dictionary<string, RegionInfo> s_infosByDisplayName = new Dictionary<string, RegionInfo>();
        private static readonly Dictionary<string, RegionInfo> s_infosByIso2 = new Dictionary<string, RegionInfo>();
        private static readonly Dictionary<string, RegionInfo> s_infosByIso3 = new Dictionary<string, RegionInfo>();
        private static readonly Dictionary<string, RegionInfo> s_infosByWin3 = new Dictionary<string, RegionInfo>();

        private static void Initialize()
        {
            if (!s_initialized)
            {
                lock (s_lockObj)
                {
                    if (!s_initialized)
                    {
                        // Cultures are visited from highest to lowest LCID, and each assignment
                        // overwrites the last. When several cultures produce the same key, the
                        // region from the culture with the lowest LCID is the one kept.
                        CultureInfo.GetCultures(CultureTypes.SpecificCultures).OrderByDescending(l => l.LCID).Select(c => new RegionInfo(c.Name)).ForEach(r => {
                            s_infosByName[r.Name.ToLowerInvariant()] = r;
                            s_infosByNativeName[r.NativeName.ToLowerInvariant()] = r;
                            s_infosByEnglishName[r.EnglishName.ToLowerInvariant()] = r;
                            s_infosByDisplayName[r.DisplayName.ToLowerInvariant()] = r;
                            s_infosByIso2[r.TwoLetterISORegionName.ToLowerInvariant()] = r;
                            s_infosByIso3[r.ThreeLetterISORegionName.ToLowerInvariant()] = r;
                            s_infosByWin3[r.ThreeLetterWindowsRegionName.ToLowerInvariant()] = r;
                        });

                        s_initialized = true;
                    }
                }
            }
        }

        public static bool HasPrefix(string value, out RegionInfo regionInfo, out string withoutPrefix)
        {
            Initialize();

            regionInfo = null;
            // Gives at most two pieces, the first word and everything after it. "DE-12345 Berlin"
            // gives "DE" and "12345 Berlin". A value with no splitter is tested whole, and
            // withoutPrefix stays null. An empty value gives no pieces and returns false.
            var splittedPre = value.Split(s_prefixSplitters, 2, StringSplitOptions.RemoveEmptyEntries);
            withoutPrefix = splittedPre.Length > 1 ? splittedPre[1] : null;
            var success = false;
            if (splittedPre.Length > 0)
            {
                var prefixValue = splittedPre[0].ToLowerInvariant();

                if (prefixValue.Length == 2)
                {
                    regionInfo = s_infosByIso2.GetOrDefault(prefixValue);
                    success = regionInfo != null;
                }

                if ((!success && prefixValue.Length == 3))
                {
                    // ISO three-letter codes are tried before Windows three-letter region names.
                    regionInfo = s_infosByIso3.GetOrDefault(prefixValue) ?? s_infosByWin3.GetOrDefault(prefixValue);
                    success = regionInfo != null;
                }
            }

            return success;
        }

        public static bool IsCountryName(string value, out RegionInfo info)
        {
            Initialize();

            // Tries the region name, then the native, English and display names, and takes the
            // first hit.
            info = (s_infosByName.GetOrDefault(value.ToLowerInvariant()) ??
            s_infosByNativeName.GetOrDefault(value.ToLowerInvariant())) ??
            s_infosByEnglishName.GetOrDefault(value.ToLowerInvariant()) ??
            s_infosByDisplayName.GetOrDefault(value.ToLowerInvariant());

            return info != null;
        }
    }
}
