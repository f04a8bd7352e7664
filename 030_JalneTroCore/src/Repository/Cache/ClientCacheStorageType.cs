namespace JalneTro.Core.Repository.Cache
{
    /// <summary>
    /// Only ManagedEsent is described as writing to files. InMemory holds data in memory and
    /// ThrowAway keeps nothing.
    /// </summary>
    public enum ClientCacheStorageType
    {
        /// <summary>
        /// Allocates cache data in memory. Not recommended for production.
        /// </summary>
        InMemory,
        /// <summary>
        /// Allocates cache data in managed files utilizing the embedded database ESENT.
        /// </summary>
        ManagedEsent,
        /// <summary>
        /// Does not store any cache related information.
        /// </summary>
        ThrowAway
    }

    /// <summary>
    /// Converts between typed values and the byte arrays that IClientCacheStorage holds.
    /// </summary>
    public interface ICacheSerializer
    {
        T Deserialize<T>(byte[] serializedValue);
        byte[] Serialize<T>(T obj);
    }
}
