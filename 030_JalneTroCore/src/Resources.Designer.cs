namespace JalneTro.Core
{
    /// <summary>
    /// Strings of JalneTro.Core (Resources.resx).
    /// </summary>
    public class Resources
    {
        private static System.Resources.ResourceManager s_resourceManager;

        public static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                return s_resourceManager ?? (s_resourceManager = new System.Resources.ResourceManager("JalneTro.Core.Resources", typeof(Resources).Assembly));
            }
        }

        public static System.Globalization.CultureInfo Culture { get; set; }

        public static string ButtonSkip => ResourceManager.GetString("ButtonSkip", Culture);
        public static string JalneTroLaunch => ResourceManager.GetString("JalneTroLaunch", Culture);
        public static string QuestionJalneTroStarting => ResourceManager.GetString("QuestionJalneTroStarting", Culture);
        public static string ClientUpdate_Text => ResourceManager.GetString("ClientUpdate_Text", Culture);
        public static string ServerBusyWaiting => ResourceManager.GetString("ServerBusyWaiting", Culture);
        public static string OrganizationUnitShared => ResourceManager.GetString("OrganizationUnitShared", Culture);
        public static string OrganizationUnitNotShared => ResourceManager.GetString("OrganizationUnitNotShared", Culture);
        public static string PrinterShortDisplayNameFormat => ResourceManager.GetString("PrinterShortDisplayNameFormat", Culture);
        public static string PrinterDisplayNameFormat => ResourceManager.GetString("PrinterDisplayNameFormat", Culture);
        public static string PrinterStatusOther => ResourceManager.GetString("PrinterStatusOther", Culture);
        public static string PrinterStatusUnknown => ResourceManager.GetString("PrinterStatusUnknown", Culture);
        public static string PrinterStatusIdle => ResourceManager.GetString("PrinterStatusIdle", Culture);
        public static string PrinterStatusPrinting => ResourceManager.GetString("PrinterStatusPrinting", Culture);
        public static string PrinterStatusWarmingUp => ResourceManager.GetString("PrinterStatusWarmingUp", Culture);
        public static string PrinterStatusStoppedPrinting => ResourceManager.GetString("PrinterStatusStoppedPrinting", Culture);
        public static string PrinterStatusOffline => ResourceManager.GetString("PrinterStatusOffline", Culture);
        public static string PrinterStatusPaused => ResourceManager.GetString("PrinterStatusPaused", Culture);
        public static string PrinterStatusError => ResourceManager.GetString("PrinterStatusError", Culture);
        public static string PrinterStatusBusy => ResourceManager.GetString("PrinterStatusBusy", Culture);
        public static string PrinterStatusNotAvailable => ResourceManager.GetString("PrinterStatusNotAvailable", Culture);
        public static string PrinterStatusWaiting => ResourceManager.GetString("PrinterStatusWaiting", Culture);
        public static string PrinterStatusProcessing => ResourceManager.GetString("PrinterStatusProcessing", Culture);
        public static string PrinterStatusInitialization => ResourceManager.GetString("PrinterStatusInitialization", Culture);
        public static string PrinterStatusPowerSave => ResourceManager.GetString("PrinterStatusPowerSave", Culture);
        public static string PrinterStatusPendingDeletion => ResourceManager.GetString("PrinterStatusPendingDeletion", Culture);
        public static string PrinterStatusIOActive => ResourceManager.GetString("PrinterStatusIOActive", Culture);
        public static string PrinterStatusManualFeed => ResourceManager.GetString("PrinterStatusManualFeed", Culture);
        public static string OfflineWarningTitle => ResourceManager.GetString("OfflineWarningTitle", Culture);
        public static string OfflineWarningText => ResourceManager.GetString("OfflineWarningText", Culture);
    }
}
