/*
 * Holds a named key, either as DPAPI-protected bytes or as raw bytes, pinned in memory, and
 * GetUnprotected hands out a usable copy of it. The three factory methods differ in which bytes
 * they pin and how they set scope and the raw-data flag. By default each factory registers the
 * instance in a process-wide name table that Get and Exists read. Each instance also carries a
 * concurrent side store of values keyed by string or by assembly-qualified type name.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace JalneTro.Security.Cryptography
{
    public class KeyContainer
    {
        public DataProtectionScope Scope { get; }
        public string Name { get; }
        public PinnedArray ProtectedKey { get; }
        public bool HoldsUnprotectedData { get; }

        /// <summary>
        /// Process-wide registry keyed by name; registering a name again replaces the earlier
        /// instance, and Get throws KeyNotFoundException for a name never registered.
        /// </summary>
        private static readonly Dictionary<string, KeyContainer> activeInstances = new Dictionary<string, KeyContainer>();
        private readonly ConcurrentDictionary<string, object> values = new ConcurrentDictionary<string, object>();

        private KeyContainer(string name, byte[] protectedKey, DataProtectionScope scope, bool isUnprotected)
        {
            Name = name;
            ProtectedKey = new PinnedArray(protectedKey);
            Scope = scope;
            HoldsUnprotectedData = isUnprotected;
        }

        /// <summary>
        /// The key must already be in Secure.Protect's layout (32 entropy bytes then DPAPI output),
        /// because GetUnprotected passes it straight to Secure.Unprotect with the same scope.
        /// </summary>
        public static KeyContainer FromProtected(string name, byte[] key, DataProtectionScope scope = DataProtectionScope.CurrentUser, bool trackInstance = true)
        {
            var result = new KeyContainer(name: name, protectedKey: key, scope: scope, isUnprotected: false);
            if (trackInstance)
                activeInstances[name] = result;
            return result;
        }

        public static KeyContainer FromUnprotected(string name, byte[] key, DataProtectionScope scope = DataProtectionScope.CurrentUser, bool trackInstance = true)
        {
            var result = new KeyContainer(name: name, protectedKey: Secure.Protect(secretToProtect: key, scope: scope), scope: scope, isUnprotected: false);
            if (trackInstance)
                activeInstances[name] = result;
            return result;
        }

        /// <summary>
        /// ATTENTION: Does not create a protectedKey (etc.)
        /// </summary>
        public static KeyContainer UnprotectedKeyContainer(string name, byte[] key, bool trackInstance = true)
        {
            var result = new KeyContainer(name: name, protectedKey: key, scope: DataProtectionScope.LocalMachine, isUnprotected: true);
            if (trackInstance)
                activeInstances[name] = result;
            return result;
        }

        public static KeyContainer Get(string name) => activeInstances[name];
        public static bool Exists(string name) => activeInstances.ContainsKey(name);

        public PinnedArray GetUnprotected()
        {
            // Raw keys are returned as a fresh copy, so disposing the result zeroes only the copy
            // and not the stored key; the caller owns what is returned and disposes it.
            if (HoldsUnprotectedData)
                return ProtectedKey.GetCopy();
            return Secure.Unprotect(ProtectedKey.Array, Scope);
        }

        public bool StoreValue(Type key, object value)
        {
            return StoreValue(key.AssemblyQualifiedName, value);
        }

        public bool StoreValue<T>(object value)
        {
            return StoreValue(typeof(T), value);
        }

        public bool StoreValue(string key, object value)
        {
            values.AddOrUpdate(key, value, (k, oldValue) => value);
            return true;
        }

        public T GetValue<T>()
        {
            return GetValue<T>(typeof(T).AssemblyQualifiedName);
        }

        public T GetValue<T>(string key)
        {
            // A stored value of another type makes this cast throw InvalidCastException; a missing
            // key gives default(T), e.g. null or 0.
            if (values.TryGetValue(key, out object value))
                return (T)value;
            return default(T);
        }

        public bool HasValue(string key)
        {
            return values.ContainsKey(key);
        }

        public bool HasValue<T>()
        {
            return HasValue(typeof(T).AssemblyQualifiedName);
        }
    }
}
