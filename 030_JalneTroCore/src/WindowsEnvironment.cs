using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows.Interop;
using System.Windows.Media;
using Microsoft.Win32;
using JalneTro.Core.Settings;

namespace JalneTro.Core
{
    /// <summary>
    /// Process-wide Windows settings the client and the add-ins apply at startup.
    /// </summary>
    public static class WindowsEnvironment
    {
        private const string BrowserEmulationKey = @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";

        /// <summary>
        /// IE 11 edge mode for the browser controls of this program.
        /// </summary>
        private const int IE11EdgeMode = 11001;

        private static string ProcessFileName => Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);

        /// <summary>
        /// Makes the browser controls of this program render in IE 11 edge mode (per user).
        /// </summary>
        public static void EnforceIEEdgeRenderingMode()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(BrowserEmulationKey))
            {
                key?.SetValue(ProcessFileName, IE11EdgeMode, RegistryValueKind.DWord);
            }
        }

        public static void DeleteIEEdgeRenderingModeForTheCurrentUser()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(BrowserEmulationKey, true))
            {
                key?.DeleteValue(ProcessFileName, false);
            }
        }

        /// <summary>
        /// With the IgnoreSslErrors setting, server certificates are accepted without validation.
        /// </summary>
        public static void EnforceInvalidSslHandling(bool ignoreSslErrors)
        {
            if (ignoreSslErrors)
            {
                ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
            }
        }

        /// <summary>
        /// Software rendering for the whole process when the user turned hardware rendering off.
        /// </summary>
        public static void EnforceConfiguredRenderingMode()
        {
            RenderOptions.ProcessRenderMode = JalneTroSettingsProvider.Settings.HardwareRendering ? RenderMode.Default : RenderMode.SoftwareOnly;
        }
    }
}
