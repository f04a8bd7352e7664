using System.IO;
using System.Text;

namespace JalneTro.Core.Repository.Cache
{
    /// <summary>
    /// One file per key; the file name is the key's hex-encoded UTF-8 bytes, so any key text is a
    /// valid name.
    /// </summary>
    public class FileCacheStorage : IClientCacheStorage
    {
        private readonly string _directory;

        public FileCacheStorage(string directory)
        {
            _directory = directory;
            Directory.CreateDirectory(directory);
            // Fails here rather than at the first write when the folder is read-only.
            var probe = Path.Combine(directory, ".probe");
            File.WriteAllBytes(probe, new byte[0]);
            File.Delete(probe);
        }

        public bool IsEmpty => Directory.GetFiles(_directory, "*.bin").Length == 0;

        private string PathOf(string key)
        {
            var name = new StringBuilder();
            foreach (var b in Encoding.UTF8.GetBytes(key))
            {
                name.Append(b.ToString("x2"));
            }
            return Path.Combine(_directory, name + ".bin");
        }

        public bool TryGet(string key, out byte[] value)
        {
            var path = PathOf(key);
            value = File.Exists(path) ? File.ReadAllBytes(path) : null;
            return value != null;
        }

        /// <summary>
        /// Written to a temporary file first, so a crash never leaves half a value.
        /// </summary>
        public void InsertOrUpdate(string key, byte[] value)
        {
            var path = PathOf(key);
            var temp = path + ".tmp";
            File.WriteAllBytes(temp, value);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            File.Move(temp, path);
        }

        public void Delete(string key)
        {
            File.Delete(PathOf(key));
        }

        public bool ContainsKey(string key)
        {
            return File.Exists(PathOf(key));
        }

        public void Dispose()
        {
        }
    }

    public class InMemoryCacheStorage : IClientCacheStorage
    {
        private readonly System.Collections.Concurrent.ConcurrentDictionary<string, byte[]> _values = new System.Collections.Concurrent.ConcurrentDictionary<string, byte[]>();

        public bool TryGet(string key, out byte[] value)
        {
            return _values.TryGetValue(key, out value);
        }

        public void InsertOrUpdate(string key, byte[] value)
        {
            _values[key] = value;
        }

        public void Delete(string key)
        {
            _values.TryRemove(key, out _);
        }

        public bool ContainsKey(string key)
        {
            return _values.ContainsKey(key);
        }

        public void Dispose()
        {
            _values.Clear();
        }
    }

    /// <summary>
    /// MessagePack with the standard resolver: data contracts by their Key attributes, other
    /// values by their shape.
    /// </summary>
    public class MessagePackCacheSerializer : ICacheSerializer
    {
        public T Deserialize<T>(byte[] serializedValue)
        {
            return MessagePack.MessagePackSerializer.Deserialize<T>(serializedValue);
        }

        public byte[] Serialize<T>(T obj)
        {
            return MessagePack.MessagePackSerializer.Serialize(obj);
        }
    }
}
