using JalneTro.Security.Cryptography;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace JalneTro.Extensions.AddressProvider
{
    /// <summary>
    /// Contract that each pluggable address search service implements.
    /// </summary>
    public interface IAddressProvider
    {
        /// <summary>
        /// Gets the address search configuration.
        /// </summary>
        /// <param name="keyContainer">The key container.</param>
        /// <param name="configuration">The configuration.</param>
        /// <param name="uiCulture">Porvider specific UI culture</param>
        /// <returns>The search configuration.</returns>
        AddressSearchConfiguration GetSearchConfiguration(KeyContainer keyContainer, string configuration, CultureInfo uiCulture);

        /// <summary>
        /// Gets the ID as GUID.
        /// </summary>
        /// <remarks>
        /// Use KeyContainer.GetIdHashCode to assign a unique GUID.
        /// </remarks>
        Guid Id { get; }

        /// <summary>
        /// Searches for addresses.
        /// </summary>
        /// <returns>The search result (read only).</returns>
        Task<AddressSearchResult> SearchAsync(KeyContainer key, AddressSearchQuery query);

        /// <summary>
        /// Gets the provider information.
        /// </summary>
        /// <returns>The provider information.</returns>
        AddressProviderInfo GetInfo();
    }
}
