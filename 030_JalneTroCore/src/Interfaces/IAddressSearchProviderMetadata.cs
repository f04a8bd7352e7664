namespace JalneTro.Core.Interfaces
{
    /// <summary>
    /// MEF metadata of an <see cref="IAddressSearchProvider"/> export, matched against the
    /// configured id.
    /// </summary>
    public interface IAddressSearchProviderMetadata
    {
        string Id { get; }
    }
}
