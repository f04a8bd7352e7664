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
        public static string ButtonOK => ResourceManager.GetString("ButtonOK", Culture);
        public static string ButtonCancel => ResourceManager.GetString("ButtonCancel", Culture);
        public static string PermissionDialogPermissionForOU => ResourceManager.GetString("PermissionDialogPermissionForOU", Culture);
        public static string PermissionDialogUseOrganizationUnit => ResourceManager.GetString("PermissionDialogUseOrganizationUnit", Culture);
        public static string PermissionDialogPermissionForTemplate => ResourceManager.GetString("PermissionDialogPermissionForTemplate", Culture);
        public static string PermissionDialogUseTemplate => ResourceManager.GetString("PermissionDialogUseTemplate", Culture);
        public static string PermissionDialogModifyTemplate => ResourceManager.GetString("PermissionDialogModifyTemplate", Culture);
        public static string PermissionDialogAddAccount => ResourceManager.GetString("PermissionDialogAddAccount", Culture);
        public static string PermissionDialogRemoveAccount => ResourceManager.GetString("PermissionDialogRemoveAccount", Culture);
        public static string PermissionDialogAddOrganizationUnit => ResourceManager.GetString("PermissionDialogAddOrganizationUnit", Culture);
        public static string JalneTroPeoplePickerTitle => ResourceManager.GetString("JalneTroPeoplePickerTitle", Culture);
        public static string JalneTroPeoplePickerSearch => ResourceManager.GetString("JalneTroPeoplePickerSearch", Culture);
        public static string JalneTroPeoplePickerEveryoneName => ResourceManager.GetString("JalneTroPeoplePickerEveryoneName", Culture);
        public static string ProfilePermissionDialogTitle => ResourceManager.GetString("ProfilePermissionDialogTitle", Culture);
        public static string ProfilePermissionDialogOnBehalfOf => ResourceManager.GetString("ProfilePermissionDialogOnBehalfOf", Culture);
        public static string ProfilePermissionDialogAsAuthor => ResourceManager.GetString("ProfilePermissionDialogAsAuthor", Culture);
        public static string ProfilePermissionDialogAsCoSigner => ResourceManager.GetString("ProfilePermissionDialogAsCoSigner", Culture);
        public static string ProfilePermissionDialogAsCoSignerCertified => ResourceManager.GetString("ProfilePermissionDialogAsCoSignerCertified", Culture);
        public static string PrintSectionName => ResourceManager.GetString("PrintSectionName", Culture);
        public static string ResourceDictionaryServerSkin => ResourceManager.GetString("ResourceDictionaryServerSkin", Culture);
        public static string OutlookAddressbooksRetrieving => ResourceManager.GetString("OutlookAddressbooksRetrieving", Culture);
        public static string OutlookAddressbooksRetrievedNone => ResourceManager.GetString("OutlookAddressbooksRetrievedNone", Culture);
        public static string RecipientListMessageTitle => ResourceManager.GetString("RecipientListMessageTitle", Culture);
        public static string DistributionListMessageTitle => ResourceManager.GetString("DistributionListMessageTitle", Culture);
        public static string DistributionListMessageWarningName => ResourceManager.GetString("DistributionListMessageWarningName", Culture);
        public static string DistributionListMessageWarningOverride => ResourceManager.GetString("DistributionListMessageWarningOverride", Culture);
        public static string DistributionListMessageWarningDelete => ResourceManager.GetString("DistributionListMessageWarningDelete", Culture);
        public static string DistributionListMessageWarningLoad => ResourceManager.GetString("DistributionListMessageWarningLoad", Culture);
        public static string DistributionListMessageInfoSaved => ResourceManager.GetString("DistributionListMessageInfoSaved", Culture);
        public static string DistributionListMessageInfoRenamed => ResourceManager.GetString("DistributionListMessageInfoRenamed", Culture);
        public static string DistributionListMessageErrorDefaultAddressbookNotFound => ResourceManager.GetString("DistributionListMessageErrorDefaultAddressbookNotFound", Culture);
        public static string DistributionListErrorMessage => ResourceManager.GetString("DistributionListErrorMessage", Culture);
        public static string WindowTitleDocumentFunctionsPrint => ResourceManager.GetString("WindowTitleDocumentFunctionsPrint", Culture);
        public static string MainViewTitle => ResourceManager.GetString("MainViewTitle", Culture);
        public static string ButtonYes => ResourceManager.GetString("ButtonYes", Culture);
        public static string ButtonNo => ResourceManager.GetString("ButtonNo", Culture);
        public static string ComboboxEntryPriorityLow => ResourceManager.GetString("ComboboxEntryPriorityLow", Culture);
        public static string ComboboxEntryPriorityMedium => ResourceManager.GetString("ComboboxEntryPriorityMedium", Culture);
        public static string ComboboxEntryPriorityHigh => ResourceManager.GetString("ComboboxEntryPriorityHigh", Culture);
        public static string ComboboxEntryWebClientVisibilityAlways => ResourceManager.GetString("ComboboxEntryWebClientVisibilityAlways", Culture);
        public static string ComboboxEntryWebClientVisibilityNever => ResourceManager.GetString("ComboboxEntryWebClientVisibilityNever", Culture);
        public static string ComboboxEntryWindowsClientVisibilityAlways => ResourceManager.GetString("ComboboxEntryWindowsClientVisibilityAlways", Culture);
        public static string ComboboxEntryWindowsClientVisibilityNever => ResourceManager.GetString("ComboboxEntryWindowsClientVisibilityNever", Culture);
        public static string ComboboxEntryWindowsClientVisibilityConnectPickerOnly => ResourceManager.GetString("ComboboxEntryWindowsClientVisibilityConnectPickerOnly", Culture);

        /// <summary>
        /// The preview of a template without one: a blank white page.
        /// </summary>
        public static System.Drawing.Bitmap EmptyDocument
        {
            get
            {
                var page = new System.Drawing.Bitmap(210, 297);
                using (var graphics = System.Drawing.Graphics.FromImage(page))
                {
                    graphics.Clear(System.Drawing.Color.White);
                    graphics.DrawRectangle(System.Drawing.Pens.Gray, 0, 0, page.Width - 1, page.Height - 1);
                }
                return page;
            }
        }
    }
}
