namespace JalneTro.Core.Settings
{
    /// <summary>
    /// The per-user settings of one settings class, kept in JalneTroEnvironment.SettingsDir and
    /// shared by everything in the process.
    /// </summary>
    public static class JalneTroSettingsProvider<T> where T : new()
    {
        private static readonly object s_lock = new object();
        private static T s_settings;
        private static bool s_loaded;

        /// <summary>
        /// Loaded on first use; changes stay in memory until SaveSettings.
        /// </summary>
        public static T Settings
        {
            get
            {
                lock (s_lock)
                {
                    if (!s_loaded)
                    {
                        s_settings = JalneTroSettingsProvider.Provider.GetSettings<T>(true);
                        s_loaded = true;
                    }
                    return s_settings;
                }
            }
        }

        public static void SaveSettings()
        {
            lock (s_lock)
            {
                JalneTroSettingsProvider.Provider.SaveSettings(Settings);
            }
        }

        /// <summary>
        /// Reads the stored values again, so values saved by another process are seen.
        /// </summary>
        public static void Refresh()
        {
            lock (s_lock)
            {
                s_settings = JalneTroSettingsProvider.Provider.GetSettings<T>(true);
                s_loaded = true;
            }
        }

        public static void ResetToDefaultsAndSave()
        {
            lock (s_lock)
            {
                s_settings = JalneTroSettingsProvider.Provider.ResetToDefaults<T>();
                s_loaded = true;
            }
        }
    }

    /// <summary>
    /// Short form for the client's own settings, <see cref="JalneTroSettings"/>.
    /// </summary>
    public static class JalneTroSettingsProvider
    {
        private static ISettingsProvider s_provider;

        /// <summary>
        /// The provider behind all settings classes: files in JalneTroEnvironment.SettingsDir.
        /// </summary>
        internal static ISettingsProvider Provider
        {
            get { return s_provider ?? (s_provider = new SettingsProvider(new FileSettingsStorage(JalneTroEnvironment.SettingsDir))); }
        }

        public static JalneTroSettings Settings => JalneTroSettingsProvider<JalneTroSettings>.Settings;

        public static void SaveSettings()
        {
            JalneTroSettingsProvider<JalneTroSettings>.SaveSettings();
        }
    }
}
