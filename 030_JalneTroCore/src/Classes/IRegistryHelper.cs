using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace JalneTro.Core.Classes
{
    /// <summary>
    /// Opens registry keys in the view where they exist, so callers and tests need not touch
    /// Microsoft.Win32 directly.
    /// </summary>
    public interface IRegistryHelper
    {
        /// <summary>
        /// Returns null when the key exists in neither view.
        /// </summary>
        IRegistryKey OpenKey64BitOr32Bit(RegistryHive hive, string subKey, bool writable = false);

        /// <summary>
        /// The value as a string, or an empty string when it is missing.
        /// </summary>
        string ReadStringFromRegistry(IRegistryKey key, string valueName);
    }

    /// <summary>
    /// The members of an open registry key that the callers use.
    /// </summary>
    public interface IRegistryKey : IDisposable
    {
        RegistryView View { get; }

        object GetValue(string name);

        RegistryValueKind GetValueKind(string name);

        void SetValue(string name, object value, RegistryValueKind kind);

        IEnumerable<string> GetValueNames();

        void DeleteValue(string name);
    }

    /// <summary>
    /// What every registry helper shares; only opening a key depends on the registry behind it.
    /// </summary>
    public abstract class BaseRegistryHelper : IRegistryHelper
    {
        public abstract IRegistryKey OpenKey64BitOr32Bit(RegistryHive hive, string subKey, bool writable = false);

        public string ReadStringFromRegistry(IRegistryKey key, string valueName)
        {
            return key?.GetValue(valueName)?.ToString() ?? string.Empty;
        }
    }
}
