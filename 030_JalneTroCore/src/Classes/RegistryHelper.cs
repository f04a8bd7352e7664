/*
 * Opens a registry subkey, trying the 64-bit view on a 64-bit OS and falling back to the 32-bit
 * view, and returns it behind the IRegistryKey wrapper. Disposing the wrapper closes the
 * underlying key.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;

namespace JalneTro.Core.Classes
{
    public class RegistryHelper : BaseRegistryHelper
    {
        /// <summary>
        /// On a 32-bit OS only the 32-bit view is tried; writable is passed through to OpenSubKey.
        /// </summary>
        public override IRegistryKey OpenKey64BitOr32Bit(RegistryHive hive, string subKey, bool writable = false)
        {
            RegistryKey key = null;

            if (Environment.Is64BitOperatingSystem)
            {
                key = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64).OpenSubKey(subKey, writable);
            }

            #region sort out not-existing 64bit registry keys - 64bit but no registry key

            // fallback to old registry key
            if (key == null)
                key = RegistryKey.OpenBaseKey(hive, RegistryView.Registry32).OpenSubKey(subKey, writable);

            // Returns null when the subkey exists in neither view, so callers must check before
            // use.
            if (key == null)
                return null;

            #endregion

            return new RegistryKeyWrapper(key);
        }

        /// <summary>
        /// Forwards each IRegistryKey member directly to the wrapped RegistryKey.
        /// </summary>
        private class RegistryKeyWrapper : IRegistryKey
        {
            private readonly RegistryKey _key;

            public RegistryView View => _key.View;

            public RegistryKeyWrapper(RegistryKey key)
            {
                _key = key;
            }

            public object GetValue(string name)
            {
                return _key.GetValue(name);
            }

            public RegistryValueKind GetValueKind(string name)
            {
                return _key.GetValueKind(name);
            }

            public void SetValue(string name, object value, RegistryValueKind kind)
            {
                _key.SetValue(name, value, kind);
            }

            public IEnumerable<string> GetValueNames()
            {
                return _key.GetValueNames();
            }

            public void DeleteValue(string name)
            {
                _key.DeleteValue(name);
            }

            public void Dispose()
            {
                // Closes the key before disposing it, releasing the handle opened in
                // OpenKey64BitOr32Bit.
                _key.Close();
                _key.Dispose();
            }
        }
    }
}
