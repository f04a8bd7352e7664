/*
 * Maps resource names to localized strings so text can be fetched by key rather than by a typed
 * Resource property. The base class calls SetResourcesCulture and CreateDictionaries. The
 * dictionaries copy each string when they are created, so the culture must be set before they are
 * built for the values to be localized.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using JalneTro.Shared.Helper;
using AddressProvider.AbacusAddressProvider;

namespace AddressProvider.AbacusAddressProvider
{
	internal class ResourceByStringLookup : ResourceByStringLookupBase
	{
		#region [ Implemenation ]

		/// <summary>
		/// Override to set the Resources Culture!
		/// </summary>
		protected override void SetResourcesCulture(System.Globalization.CultureInfo culture)
		{
			// Sets the culture on the generated Resource class, so later property reads, including
			// those in CreateDictionaries, return text in that culture.
			Resource.Culture = culture;
		}

		/// <summary>
		/// Override to create the two dictionaries you also have to dispose
		/// </summary>
		protected override void CreateDictionaries()
		{
			// Keys match the Resource property names, and each value is read once here. A new
			// resource string must be added to this list to be found by key. A repeated key would
			// make the initializer throw ArgumentException.
			StringDictionary = new Dictionary<string, string>()
			{
				{"AddressNumber", AddressProvider.AbacusAddressProvider.Resource.AddressNumber},
				{"ButtonResetLogin", AddressProvider.AbacusAddressProvider.Resource.ButtonResetLogin},
				{"ButtonSearch", AddressProvider.AbacusAddressProvider.Resource.ButtonSearch},
				{"CodeName", AddressProvider.AbacusAddressProvider.Resource.CodeName},
				{"Country", AddressProvider.AbacusAddressProvider.Resource.Country},
				{"FirstName", AddressProvider.AbacusAddressProvider.Resource.FirstName},
				{"Name", AddressProvider.AbacusAddressProvider.Resource.Name},
				{"ProviderName", AddressProvider.AbacusAddressProvider.Resource.ProviderName},
				{"ZIP", AddressProvider.AbacusAddressProvider.Resource.ZIP},
				{"Index", AddressProvider.AbacusAddressProvider.Resource.Index},
				{"City", AddressProvider.AbacusAddressProvider.Resource.City},
				{"ModificationDate", AddressProvider.AbacusAddressProvider.Resource.ModificationDate},
				{"LabelClient", AddressProvider.AbacusAddressProvider.Resource.LabelClient},
				{"LabelPassword", AddressProvider.AbacusAddressProvider.Resource.LabelPassword},
				{"LabelUserName", AddressProvider.AbacusAddressProvider.Resource.LabelUserName},
				{"WindowTitleLogin", AddressProvider.AbacusAddressProvider.Resource.WindowTitleLogin},
				{"ErrorVersionNotSupported", AddressProvider.AbacusAddressProvider.Resource.ErrorVersionNotSupported},
				{"LoginFailed", AddressProvider.AbacusAddressProvider.Resource.LoginFailed},
				{"PingFailed", AddressProvider.AbacusAddressProvider.Resource.PingFailed},
				{"NextResults", AddressProvider.AbacusAddressProvider.Resource.NextResults},
				{"Email", AddressProvider.AbacusAddressProvider.Resource.Email}
			};

			// Left empty: no image is looked up by name, and the provider icon is read from
			// Resource directly in Init.
			ImageDictionary = new Dictionary<string, Image>
			{
			};
		}
		#endregion
	}
}
