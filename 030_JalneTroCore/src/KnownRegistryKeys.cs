namespace JalneTro.Core
{
    /// <summary>
    /// Registry keys (below HKEY_CURRENT_USER or HKEY_LOCAL_MACHINE) and value names the client
    /// and the add-ins read.
    /// </summary>
    public static class KnownRegistryKeys
    {
        public const string PathToJalneTroKey = @"Software\JalneTro";

        /// <summary>
        /// Values set by group policy; they win over PathToJalneTroKey.
        /// </summary>
        public const string PathToJalneTroGpoPoliciesKey = @"Software\Policies\JalneTro";

        // Error reporting: the server's settings of these names are copied into PathToJalneTroKey
        // on every sync.
        public const string ErrorReporterHost = "ErrorReporterHost";
        public const string ErrorReporterPort = "ErrorReporterPort";
        public const string ErrorReporterSender = "ErrorReporterSender";
        public const string ErrorReporterSenderPassword = "ErrorReporterSenderPassword";
        public const string ErrorReporterAutomaticReceiver = "ErrorReporterAutomaticReceiver";
        public const string ErrorReporterManualReceiver = "ErrorReporterManualReceiver";

        // Ribbon position and hidden ribbon elements of the add-ins.
        public const string AddinWordRibbonPosition = "AddinWordRibbonPosition";
        public const string AddinOutlookRibbonPosition = "AddinOutlookRibbonPosition";
        public const string AddinWordHiddenRibbonElements = "AddinWordHiddenRibbonElements";
        public const string AddinOutlookHiddenRibbonElements = "AddinOutlookHiddenRibbonElements";
        public const string AddinExcelHiddenRibbonElements = "AddinExcelHiddenRibbonElements";
        public const string AddinPowerPointHiddenRibbonElements = "AddinPowerPointHiddenRibbonElements";
        public const string AddinLawHiddenRibbonElements = "AddinLawHiddenRibbonElements";
    }
}
