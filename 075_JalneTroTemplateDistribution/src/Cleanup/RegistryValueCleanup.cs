/*
 * Deletes one named value from a registry key under the chosen hive and view. The hive defaults to
 * CurrentUser.
 */
using System.Diagnostics;
using Microsoft.Win32;

namespace JalneTro.TemplateDistribution.Cleanup
{
    public class RegistryValueCleanup : CleanupAction
    {
        public RegistryHive Hive { get; set; } = RegistryHive.CurrentUser;
        public RegistryView View { get; set; }
        public string Key { get; set; }
        public string Name { get; set; }

        public override void Cleanup()
        {
            var baseKey = RegistryKey.OpenBaseKey( Hive, View );
            // The key is opened writable so the value can be deleted. If the key is absent this
            // returns null, and the null-conditional call below then does nothing.
            var keyToDelete = baseKey.OpenSubKey( Key, true );

            Trace.TraceInformation( $"Cleanup: Delete Value '{Name}' from '{keyToDelete}'" );

            // Passing false ignores a missing value.
            keyToDelete?.DeleteValue( Name, false );
        }
    }
}
