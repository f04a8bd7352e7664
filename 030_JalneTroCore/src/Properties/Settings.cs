using System.Configuration;

namespace JalneTro.Core.Properties
{
    /// <summary>
    /// Application settings of JalneTro.Core from the application's configuration file, with
    /// these defaults when it has none.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Whether the blobs are moved out of memory after a sync.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("False")]
        public bool SwapBlob => (bool)this[nameof(SwapBlob)];

        [ApplicationScopedSetting]
        [DefaultSettingValue("True")]
        public bool SwapBlobFlushMemory => (bool)this[nameof(SwapBlobFlushMemory)];

        [ApplicationScopedSetting]
        [DefaultSettingValue("True")]
        public bool SwapBlobWaitforPendingFinalizers => (bool)this[nameof(SwapBlobWaitforPendingFinalizers)];

        [ApplicationScopedSetting]
        [DefaultSettingValue("False")]
        public bool SettingSetProcessWorkingSize => (bool)this[nameof(SettingSetProcessWorkingSize)];
    }
}
