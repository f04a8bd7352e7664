/*
 * Separates a typed cache that stores objects under string keys from a storage layer that holds
 * only byte arrays. Both are disposable, and TryGet reports a missing key through its bool result.
 */
using System;

namespace JalneTro.Core.Repository.Cache
{
    public interface IClientCache : IDisposable
    {
        void Save<T>(string key, T obj);
        T Get<T>(string key);
        void Remove(string key);
        bool Contains(string key);
    }

    public interface IClientCacheStorage : IDisposable
    {
        bool TryGet(string key, out byte[] value);
        void InsertOrUpdate(string key, byte[] value);
        void Delete(string key);
        bool ContainsKey(string key);
    }
}
