using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using JalneTro.Core.Network;
using JalneTro.Core.Repository.Cache;
using JalneTro.Security.Cryptography;

namespace JalneTro.Core.Repository
{
    /// <summary>
    /// The client cache: every value is serialized into one file of the cache folder, encrypted
    /// with the cache key when the cache is encrypted. When the folder cannot be used the cache
    /// keeps its values in memory and reports Failover.
    /// </summary>
    public class ObjectFileCache : IClientCache
    {
        private static readonly Lazy<ObjectFileCache> s_instance = new Lazy<ObjectFileCache>(() => new ObjectFileCache(DefaultDirectory, JalneTroEnvironment.ConfigValueForUseEncryptedCache));

        private readonly string _directory;
        private readonly bool _encryptNewCache;
        private readonly ICacheSerializer _serializer = new MessagePackCacheSerializer();
        private readonly object _syncRoot = new object();
        private IClientCacheStorage _storage;
        private PinnedArray _key;

        public static ObjectFileCache Instance => s_instance.Value;

        public static string DefaultDirectory => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JalneTro", "Cache");

        /// <summary>
        /// encryptNewCache applies only when the folder holds no cache yet; an existing cache keeps
        /// the state it was created with.
        /// </summary>
        public ObjectFileCache(string directory, bool encryptNewCache)
        {
            _directory = directory;
            _encryptNewCache = encryptNewCache;
            Open();
        }

        /// <summary>
        /// True when the cache folder could not be used and values are kept in memory only.
        /// </summary>
        public bool Failover { get; private set; }

        /// <summary>
        /// True when the cache folder held no values when it was opened or reset.
        /// </summary>
        public bool IsNewCache { get; private set; }

        public bool IsEncrypted => _key != null;

        public static T LoadOrDefault<T>(string key) where T : class
        {
            return Instance.GetOrDefault<T>(key);
        }

        public static void Save<T>(string key, T value)
        {
            Instance.Insert(key, value);
        }

        public void Insert<T>(string key, T value)
        {
            var bytes = _serializer.Serialize(value);
            lock (_syncRoot)
            {
                _storage.InsertOrUpdate(key, _key == null ? bytes : Secure.EncryptSecret(_key, bytes));
            }
        }

        public T GetOrDefault<T>(string key) where T : class
        {
            return Read<T>(key);
        }

        public T GetOrDefaultStruct<T>(string key) where T : struct
        {
            return Read<T>(key);
        }

        public bool ContainsKey(string key)
        {
            lock (_syncRoot)
            {
                return _storage.ContainsKey(key);
            }
        }

        /// <summary>
        /// Drops every value and starts a new cache in the same folder.
        /// </summary>
        public void Reset()
        {
            lock (_syncRoot)
            {
                _storage.Dispose();
                if (!Failover && Directory.Exists(_directory))
                {
                    Directory.Delete(_directory, true);
                }
                Open();
            }
        }

        /// <summary>
        /// Removes the cache folder; the cache goes on in memory until the process ends.
        /// </summary>
        public void Delete()
        {
            lock (_syncRoot)
            {
                _storage.Dispose();
                if (Directory.Exists(_directory))
                {
                    Directory.Delete(_directory, true);
                }
                _storage = new InMemoryCacheStorage();
                Failover = true;
            }
        }

        /// <summary>
        /// A value that cannot be read back (damaged file, wrong key, other type) counts as
        /// missing; for an encrypted cache the error marker is set so the cache is reset on the
        /// next start.
        /// </summary>
        private T Read<T>(string key)
        {
            byte[] bytes;
            lock (_syncRoot)
            {
                if (!_storage.TryGet(key, out bytes))
                {
                    return default(T);
                }
            }
            try
            {
                return _serializer.Deserialize<T>(_key == null ? bytes : Secure.DecryptSecret(_key, bytes));
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("Cache entry '{0}' could not be read: {1}", key, ex.Message);
                if (_key != null)
                {
                    lock (_syncRoot)
                    {
                        _storage.InsertOrUpdate(WellKnownCacheKeys.ResetDueToEncrpytionErrorsMarker, new byte[] { 1 });
                    }
                }
                return default(T);
            }
        }

        private void Open()
        {
            try
            {
                var storage = new FileCacheStorage(_directory);
                IsNewCache = storage.IsEmpty;
                _storage = storage;
                Failover = false;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                Trace.TraceError("Cache folder '{0}' cannot be used, the cache runs in memory: {1}", _directory, ex.Message);
                _storage = new InMemoryCacheStorage();
                IsNewCache = true;
                Failover = true;
            }
            _key = OpenKey();
        }

        /// <summary>
        /// The cache key is kept protected for the current user under ProtectedCacheEncryptionKey,
        /// next to a hash that tells whether it still unprotects to the same key.
        /// </summary>
        private PinnedArray OpenKey()
        {
            if (_storage.TryGet(WellKnownCacheKeys.ProtectedCacheEncryptionKey, out var protectedKey))
            {
                try
                {
                    var key = Secure.Unprotect(protectedKey, DataProtectionScope.CurrentUser);
                    if (_storage.TryGet(WellKnownCacheKeys.CacheEncryptionKeyHash, out var hash) && Secure.CompareByteArrays(hash, Secure.ComputeHashSHA256(key.Array)))
                    {
                        return key;
                    }
                }
                catch (CryptographicException ex)
                {
                    Trace.TraceError("Cache key cannot be unprotected: {0}", ex.Message);
                }
                // Encrypted values without their key cannot be read any more.
                _storage.InsertOrUpdate(WellKnownCacheKeys.ResetDueToEncrpytionErrorsMarker, new byte[] { 1 });
                return null;
            }

            if (!IsNewCache || !_encryptNewCache)
            {
                return null;
            }

            var newKey = new PinnedArray(Secure.GetStrongRandom(32));
            _storage.InsertOrUpdate(WellKnownCacheKeys.ProtectedCacheEncryptionKey, Secure.Protect(newKey.Array, DataProtectionScope.CurrentUser));
            _storage.InsertOrUpdate(WellKnownCacheKeys.CacheEncryptionKeyHash, Secure.ComputeHashSHA256(newKey.Array));
            return newKey;
        }

        void IClientCache.Save<T>(string key, T obj)
        {
            Insert(key, obj);
        }

        T IClientCache.Get<T>(string key)
        {
            return Read<T>(key);
        }

        public void Remove(string key)
        {
            lock (_syncRoot)
            {
                _storage.Delete(key);
            }
        }

        bool IClientCache.Contains(string key)
        {
            return ContainsKey(key);
        }

        public void Dispose()
        {
            lock (_syncRoot)
            {
                _storage.Dispose();
                _key?.Dispose();
            }
        }
    }
}
