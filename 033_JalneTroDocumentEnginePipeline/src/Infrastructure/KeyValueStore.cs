using System;
using System.Collections.Concurrent;

namespace JalneTro.DocumentEngine.Pipeline.Infrastructure
{
    public class KeyValueStore
    {
        /// <summary>
        /// Used to add or update a value for a key
        /// </summary>
        /// <param name="key">the key as a <see cref="Type"/>,for which the value can be retrieved by using <see cref="GetValue(Type)"/>. The key is based on the types <see cref="Type.AssemblyQualifiedName"/> proberty value, which will result in an unique key, even for classes with the same name. Please see the assembly qualifyed names syntax: https://docs.microsoft.com/en-us/dotnet/framework/reflection-and-codedom/specifying-fully-qualified-type-names#Syntax </param>
        /// <param name="value">the value to store for the key.</param>
        /// <returns>true</returns>
        public bool StoreValue(Type key, object value)
        {
            // Type keys and string keys share one dictionary, so a string equal to a type's
            // assembly-qualified name reads the same entry.
            return StoreValue(key.AssemblyQualifiedName, value);
        }

        /// <summary>
        /// Used to add or update a value for collection of <paramref name="value"/>.
        /// </summary>
        /// <typeparam name="T">the key as a generic type, for which the value can be retrieved by using <see cref="GetValue{T}()"/>. The key is based on the types <see cref="Type.AssemblyQualifiedName"/> proberty value, which will result in an unique key, even for classes with the same name. Please see the assembly qualifyed names syntax: https://docs.microsoft.com/en-us/dotnet/framework/reflection-and-codedom/specifying-fully-qualified-type-names#Syntax</typeparam>
        /// <param name="value">the value to store for the key.</param>
        /// <returns>true</returns>
        public bool StoreValue<T>(object value)
        {
            return StoreValue(typeof(T), value);
        }

        /// <summary>
        /// Used to add or update a value for collection of <paramref name="value"/>.
        /// </summary>
        /// <param name="key">the key for which the value can be retrieved by using <see cref="GetValue{T}(string)"/>. The key has to be unique for each value that gets stored.</param>
        /// <param name="value">the value to store for the key.</param>
        /// <returns>true</returns>
        public bool StoreValue(string key,object value)
        {
            var returnValue = true;
            // An existing entry is replaced, so the last writer wins. A null key throws
            // ArgumentNullException.
            _values.AddOrUpdate(key, value, (k,oldValue) => {
                return value; });
            return returnValue;
        }

        public T GetValue<T>()
        {
            return this.GetValue<T>(typeof(T).AssemblyQualifiedName);
        }
        
        public T GetValue<T>(string key)
        {
            if (_values.TryGetValue(key, out var value))
            {
                // The cast throws InvalidCastException when the stored value is not a T. A boxed
                // int read as long also fails, because unboxing needs the exact type.
                return (T)value;
            }

            // A missing key returns null or zero, which looks the same as a stored null or zero.
            // Use HasValue to tell the two cases apart.
            return default(T);
        }

        public bool HasValue(string key)
        {
            return _values.ContainsKey(key);
        }

        public bool HasValue<T>()
        {
            return HasValue(typeof(T).AssemblyQualifiedName);
        }

        public int Count
        {
            get
            {
                // Another thread may change the count right after it is read.
                return _values.Count;
            }
        }
        private readonly ConcurrentDictionary<string, object> _values = new ConcurrentDictionary<string, object>();
    }
}
