using System.Globalization;
using System.Threading;
using JalneTro.Core.Settings;

namespace JalneTro.Core
{
    /// <summary>
    /// Sets the culture of the user interface.
    /// </summary>
    public static class LanguageManager
    {
        /// <summary>
        /// Uses the given language and keeps it in the settings; without one the language of the
        /// settings (the one the server prescribes when the user chose none). Applies it to the
        /// current thread and to all threads started later.
        /// </summary>
        public static void SelectLanguageOnStartup(int? lcid = null)
        {
            var settings = JalneTroSettingsProvider<JalneTroSettings>.Settings;
            if (lcid.HasValue && lcid.Value > 0)
            {
                settings.CurrentUiLanguageId = lcid.Value;
                JalneTroSettingsProvider<JalneTroSettings>.SaveSettings();
            }

            var id = settings.CurrentUiLanguageId > 0 ? settings.CurrentUiLanguageId : settings.DefaultUiLanguageId;
            var culture = new CultureInfo(id);
            Thread.CurrentThread.CurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = culture;
            Resources.Culture = culture;
        }
    }
}
