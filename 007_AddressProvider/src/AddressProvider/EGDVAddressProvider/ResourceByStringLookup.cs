using System.Collections.Generic;
using System.Drawing;
using JalneTro.Shared.Helper;

namespace AddressProvider.EGDVAddressProvider;

/// <summary>
/// Gives access to the Resource strings by key name: the search field labels "Search" + service key.
/// </summary>
internal class ResourceByStringLookup : ResourceByStringLookupBase
{
    protected override void SetResourcesCulture(System.Globalization.CultureInfo culture)
    {
        Resource.Culture = culture;
    }

    protected override void CreateDictionaries()
    {
        StringDictionary = new Dictionary<string, string>()
        {
            {"SearchPersonennummer", Resource.SearchPersonennummer},
            {"SearchVersichertennummer", Resource.SearchVersichertennummer},
            {"SearchAmtlicherName", Resource.SearchAmtlicherName},
            {"SearchRufname", Resource.SearchRufname},
            {"SearchGeburtsdatum", Resource.SearchGeburtsdatum}
        };

        ImageDictionary = new Dictionary<string, Image>();
    }
}
