using System;
using JalneTro.Shared.Enum;
using Microsoft.Win32;

namespace JalneTro.Shared.Helper
{
    /// <summary>
    /// The product features this installation has. The setup writes them as the value "Features"
    /// (flag names, e.g. "Word, Outlook") under HKEY_LOCAL_MACHINE\SOFTWARE\JalneTro; without it no
    /// feature is enabled.
    /// </summary>
    public static class FeaturesHelper
    {
        private const string FeaturesKey = @"SOFTWARE\JalneTro";

        private const string FeaturesValue = "Features";

        /// <summary>
        /// Read anew on every call, so a change by the setup counts without a restart.
        /// </summary>
        public static Feature InstalledFeatures
        {
            get
            {
                using (var key = Registry.LocalMachine.OpenSubKey(FeaturesKey))
                {
                    return System.Enum.TryParse(key?.GetValue(FeaturesValue) as string, out Feature features) ? features : Feature.None;
                }
            }
        }

        public static bool IsEnabled(Feature feature)
        {
            return feature != Feature.None && (InstalledFeatures & feature) == feature;
        }

        /// <summary>
        /// JalneTro Mail: the edition with Outlook and without Word.
        /// </summary>
        public static bool IsJalneTroMail()
        {
            return IsEnabled(Feature.Outlook) && !IsEnabled(Feature.Word);
        }

        public static bool IsJalneTroSuite()
        {
            return !IsJalneTroMail();
        }
    }
}
