namespace JalneTro.Extensions.AddressProvider
{
    /// <summary>
    /// Metadata that names a provider by a string ID, with the length and character limits given on
    /// Id.
    /// </summary>
    public interface IAddressProviderMetaData
    {
        /// <summary>
        /// Gets the provider ID.
        /// </summary>
        /// <remarks>
        /// The provider ID must fit into object identification and thus must be limited to 7 bits ASCII.
        /// The maximum allowed size ist 59.
        /// </remarks>
        string Id { get; }
    }
}
