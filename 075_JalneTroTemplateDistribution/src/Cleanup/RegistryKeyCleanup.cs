/*
 * Deletes a registry key and all its subkeys under the chosen hive and view. The hive defaults to
 * CurrentUser.
 */
using System.Diagnostics;
using Microsoft.Win32;


namespace JalneTro.TemplateDistribution.Cleanup
{
    public class RegistryKeyCleanup : CleanupAction
    {
        public RegistryHive Hive { get; set; } = RegistryHive.CurrentUser;
        public RegistryView View { get; set; }
        public string Key { get; set; }

        public override void Cleanup()
        {
            var baseKey = RegistryKey.OpenBaseKey( Hive, View );

            Trace.TraceInformation( $"Cleanup: Delete SubKeyTree '{Key}'" );

            // Passing false means a missing key is ignored instead of raising an exception.
            baseKey.DeleteSubKeyTree( Key, false );
        }
    }
}
