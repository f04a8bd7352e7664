using System;
using System.Diagnostics;
using System.DirectoryServices;
using System.Security.Principal;
using System.Windows;
using CubicOrange.Windows.Forms.ActiveDirectory;

namespace JalneTro.Core.Security
{
    /// <summary>
    /// Reading picked directory objects; reading needs the directory, so it fails offline.
    /// </summary>
    public static class DirectoryObjectExtensions
    {
        /// <summary>
        /// Reads the object's SID from the directory; false when the directory cannot be reached
        /// or the object has none.
        /// </summary>
        public static bool TryGetSid(this DirectoryObject directoryObject, out string sid)
        {
            sid = null;
            try
            {
                using (var entry = new DirectoryEntry(directoryObject.Path))
                {
                    var value = entry.Properties["objectSid"]?.Value as byte[];
                    if (value == null)
                        return false;
                    sid = new SecurityIdentifier(value, 0).Value;
                    return true;
                }
            }
            catch (Exception e)
            {
                Trace.TraceWarning("Cannot read the SID of '{0}': {1}", directoryObject.Path, e.Message);
                return false;
            }
        }

        /// <summary>
        /// Tells the user that the directory could not be reached.
        /// </summary>
        public static void ShowOfflineWarning(Window window)
        {
            if (window != null)
                MessageBox.Show(window, Resources.OfflineWarningText, Resources.OfflineWarningTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
            else
                MessageBox.Show(Resources.OfflineWarningText, Resources.OfflineWarningTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }
}
