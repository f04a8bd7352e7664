using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using JalneTro.Shared.Contact;

namespace JalneTro.Server.RecipientAddresses.ResourceProviders {
    /// <summary>Provide countries based on global framework data.</summary>
    public static class CountryProvider {
        /// <summary>
        /// Both lists live for the whole process and only grow. A region is added once by its
        /// two-letter code and keeps the name it was first added with, whatever language later
        /// calls ask for.
        /// </summary>
        private static readonly ObservableCollection<CountryField> CountriesEnglish = new ObservableCollection<CountryField>();
        /// <summary>
        /// Holds names for calls whose language matches the installed UI language, taken from
        /// RegionInfo.DisplayName.
        /// </summary>
        private static readonly ObservableCollection<CountryField> CountriesOther = new ObservableCollection<CountryField>();
        /// <summary>
        /// Read once, when the type is first used.
        /// </summary>
        private static readonly CultureInfo[] Cultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures | CultureTypes.InstalledWin32Cultures);
        /// <summary>
        /// LCID of the neutral English culture ("en").
        /// </summary>
        private static int neutralEnglishLcid = 9;
        /// <summary>
        /// Guards both cached lists while they are read or extended.
        /// </summary>
        private static readonly object CountriesLock = new object();

        /// <summary> Returns the Countries list with the specified language. Killes English as the UI language</summary>
        /// <param name="language">LCID of the language</param>
        /// <returns>ObservableCollection of Countries</returns>
        public static ObservableCollection<CountryField> Get(int language) => CreateCountryFieldCollection(language);

        /// <summary> Returns the Countries list with the specified language. Killes English as the UI language</summary>
        /// <param name="language">LCID of the language</param>
        /// <param name="customCountries">List of custom Countries elements</param>
        /// <returns>ObservableCollection of Countries</returns>
        public static ObservableCollection<CountryField> Get(int language, List<CountryField> customCountries) =>
            AddCustomCountries(CreateCountryFieldCollection(language), customCountries);

        /// <summary> Returns a Countries list with the english language. </summary>
        /// <returns>ObservableCollection of Countries</returns>
        public static ObservableCollection<CountryField> Get() => CreateCountryFieldCollection(neutralEnglishLcid);

        /// <summary> Returns the Country with the specified Country-Code.</summary>
        /// <param name="twoLetterIsoCountryCode">ISO 3166-1 country/region code, consisting of two characters</param>
        /// <param name="countries">operating counttiess</param>
        /// <returns>mathich country</returns>
        public static CountryField GetCountryByCode(string twoLetterIsoCountryCode, ObservableCollection<CountryField> countries) =>
            countries.FirstOrDefault(e => e.Name.StartsWith(twoLetterIsoCountryCode, StringComparison.OrdinalIgnoreCase));

        /// <summary> Returns the Country with the specified Country-Name.</summary>
        /// <param name="countryName">Country name.</param>
        /// <param name="countries">operating counttiess</param>
        /// <returns>matching country</returns>
        public static CountryField GetCountryByName(string countryName, ObservableCollection<CountryField> countries) =>
            countries.FirstOrDefault(e => e.DisplayName.StartsWith(countryName, StringComparison.OrdinalIgnoreCase));

        /// <summary>Get the country specified by either the two letter id or the countries name.</summary>
        /// <param name="twoLetterIsoCountryCodeOrCountryName">The two letter id (e.g. 'it') or the countries name (e.g. 'Italien').</param>
        /// <param name="countries">Countries out of which the country will be retrieved.</param>
        /// <returns>The matching country.</returns>
        public static CountryField GetCountry(string twoLetterIsoCountryCodeOrCountryName,
                                              ObservableCollection<CountryField> countries) => GetCountryByCode(twoLetterIsoCountryCodeOrCountryName, countries)
                                                                                            ?? GetCountryByName(twoLetterIsoCountryCodeOrCountryName, countries);

        /// <summary> Returns a Countries list with the english language and the specified customCountries list.</summary>
        /// <param name="customCountries">List of custom Countries elements</param>
        /// <returns>ObservableCollection of Countries</returns>
        public static ObservableCollection<CountryField> Get(List<CountryField> customCountries) =>
            AddCustomCountries(CreateCountryFieldCollection(neutralEnglishLcid), customCountries);

        /// <summary> Compile an ObservableCollection of CountryFields.</summary>
        /// <param name="language">LCID of the language</param>
        /// <returns>ObservableCollection of Countries</returns>
        private static ObservableCollection<CountryField> CreateCountryFieldCollection(int language) {
            // Compare by neutral parent so regional variants match: an installed UI of de-AT and a
            // requested de-DE both give the LCID of "de".
            int uiLcid = CultureInfo.InstalledUICulture.IsNeutralCulture
                             ? CultureInfo.InstalledUICulture.LCID
                             : CultureInfo.InstalledUICulture.Parent.LCID;

            // An unknown LCID throws here, outside the try, so the exception reaches the caller.
            CultureInfo currentCulture = CultureInfo.GetCultureInfo(language);
            int curLcid = currentCulture.IsNeutralCulture
                              ? currentCulture.LCID
                              : currentCulture.Parent.LCID;

            // set the flag if the current displayedLanguage is the same as the culture initiates
            var setDisplayNameAsEnglish = !(curLcid == uiLcid);

            // Asking for neutral English always yields English names. A specific English culture
            // such as en-US, with an English UI, takes the DisplayName path instead.
            if (currentCulture.LCID == neutralEnglishLcid) {
                setDisplayNameAsEnglish = true;
            }

            lock (CountriesLock) {
                foreach (var culture in Cultures) {
                    try {
                        // Neutral cultures and the invariant culture (127) have no region, so no
                        // RegionInfo can be built for them.
                        if (culture.IsNeutralCulture || culture.LCID == 127) {
                            continue;
                        }

                        var region = new RegionInfo(culture.LCID);

                        // Several cultures share one region (de-CH, fr-CH and it-CH all give CH), so
                        // only the first is kept.
                        if (setDisplayNameAsEnglish
                            && CountriesEnglish.Any(c => c.Id.Equals(region.TwoLetterISORegionName))) {
                            continue;
                        }

                        if (!setDisplayNameAsEnglish
                            && CountriesOther.Any(c => c.Id.Equals(region.TwoLetterISORegionName))) {
                            continue;
                        }

                        // An entry is dropped only when both names are empty; one of them is enough.
                        if (string.IsNullOrEmpty(region.DisplayName)
                            && string.IsNullOrEmpty(region.EnglishName)) {
                            continue;
                        }

                        if (setDisplayNameAsEnglish) {
                            CountriesEnglish.Add(
                                new CountryField {
                                                     DisplayName = region.EnglishName,
                                                     Name = region.TwoLetterISORegionName,
                                                     Id = region.TwoLetterISORegionName
                                                 });
                        } else if (string.IsNullOrEmpty(region.DisplayName)) {
                            // Fall back to the English name when no localized one exists.
                            CountriesOther.Add(
                                new CountryField {
                                                     DisplayName = region.EnglishName,
                                                     Name = region.TwoLetterISORegionName,
                                                     Id = region.TwoLetterISORegionName
                                                 });
                        } else {
                            CountriesOther.Add(
                                new CountryField {
                                                     DisplayName = region.DisplayName,
                                                     Name = region.TwoLetterISORegionName,
                                                     Id = region.TwoLetterISORegionName
                                                 });
                        }
                    } catch (Exception e) {
                        // A culture that fails is logged and skipped so the rest of the list still
                        // builds.
                        Trace.TraceError("Exception in JalneTro.Server.RecipientAddresses.ResourceProviders.CountryProvider.Get :" + e);
                    }
                }

                // Return a sorted copy so callers, including AddCustomCountries, change only their own
                // list and not the cache.
                return new ObservableCollection<CountryField>(
                    setDisplayNameAsEnglish
                    ? CountriesEnglish.OrderBy(e => e.DisplayName)
                    : CountriesOther.OrderBy(e => e.DisplayName)
                );
            }
        }

        /// <summary> Add custom countries to the shared Countries list. If a custom Country already
        /// exists, the custom is not added to the list. </summary>
        /// <param name="countries">Shared Country list</param>
        /// <param name="customCountries">Custom country list</param>
        /// <returns>Merged Countries list.</returns>
        private static ObservableCollection<CountryField> AddCustomCountries(ObservableCollection<CountryField> countries, List<CountryField> customCountries) {
            // No custom list leaves the result unchanged.
            if (customCountries == null) {
                return countries;
            }

            foreach (CountryField customCountry in customCountries) {
                // Match by Id only. A custom entry with a known Id is dropped, and among
                // duplicates in the custom list the first wins. Added entries go after the sorted
                // ones, unsorted.
                if (!countries.Any(x => x.Id == customCountry.Id)) {
                    countries.Add(customCountry);
                }
            }

            return countries;
        }
    }
}
