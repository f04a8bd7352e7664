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

        public static string AssignOrganizationUnitImpossible => ResourceManager.GetString("AssignOrganizationUnitImpossible", Culture);
        public static string AssignOrganizationUnitNotAllowed => ResourceManager.GetString("AssignOrganizationUnitNotAllowed", Culture);
        public static string AssignOrganizationUnitToProfile => ResourceManager.GetString("AssignOrganizationUnitToProfile", Culture);
        public static string AuthenticatorOidc => ResourceManager.GetString("AuthenticatorOidc", Culture);
        public static string AuthenticatorWindows => ResourceManager.GetString("AuthenticatorWindows", Culture);
        public static string AuthorizationControllerMsgErrorOffline => ResourceManager.GetString("AuthorizationControllerMsgErrorOffline", Culture);
        public static string AuthorizationControllerMsgErrorOfflineCaption => ResourceManager.GetString("AuthorizationControllerMsgErrorOfflineCaption", Culture);
        public static string BackStageTitle => ResourceManager.GetString("BackStageTitle", Culture);
        public static string BackgroundUnsufficientRights => ResourceManager.GetString("BackgroundUnsufficientRights", Culture);
        public static string BackgroundUnsufficientRights_Title => ResourceManager.GetString("BackgroundUnsufficientRights_Title", Culture);
        public static string BackstageConnectivityDatasourceIsReadonly => ResourceManager.GetString("BackstageConnectivityDatasourceIsReadonly", Culture);
        public static string BackstageConnectivityMessageCacheBoundToAnotherAccount => ResourceManager.GetString("BackstageConnectivityMessageCacheBoundToAnotherAccount", Culture);
        public static string BackstageConnectivityMessageConnected => ResourceManager.GetString("BackstageConnectivityMessageConnected", Culture);
        public static string BackstageConnectivityMessageConnectedBadClientVersion => ResourceManager.GetString("BackstageConnectivityMessageConnectedBadClientVersion", Culture);
        public static string BackstageConnectivityMessageConnectedBadVersion => ResourceManager.GetString("BackstageConnectivityMessageConnectedBadVersion", Culture);
        public static string BackstageConnectivityMessageNoServer => ResourceManager.GetString("BackstageConnectivityMessageNoServer", Culture);
        public static string BackstageConnectivityMessageNotAuthenticated => ResourceManager.GetString("BackstageConnectivityMessageNotAuthenticated", Culture);
        public static string BackstageConnectivityMessageNotAuthorized => ResourceManager.GetString("BackstageConnectivityMessageNotAuthorized", Culture);
        public static string BackstageConnectivityMessageOffline => ResourceManager.GetString("BackstageConnectivityMessageOffline", Culture);
        public static string BackstageConnectivityMessageTrial => ResourceManager.GetString("BackstageConnectivityMessageTrial", Culture);
        public static string BackstageConnectivityMessageUnknown => ResourceManager.GetString("BackstageConnectivityMessageUnknown", Culture);
        public static string BackstageConnectivityPreferredNotAvailable => ResourceManager.GetString("BackstageConnectivityPreferredNotAvailable", Culture);
        public static string BackstageHelpServerInfo => ResourceManager.GetString("BackstageHelpServerInfo", Culture);
        public static string BackstageHelpVersionInfo => ResourceManager.GetString("BackstageHelpVersionInfo", Culture);
        public static string BackstageSignalRConnectivityMessageConnected => ResourceManager.GetString("BackstageSignalRConnectivityMessageConnected", Culture);
        public static string BackstageSignalRConnectivityMessageDisconnected => ResourceManager.GetString("BackstageSignalRConnectivityMessageDisconnected", Culture);
        public static string BackstageSignalRConnectivityMessageNoServer => ResourceManager.GetString("BackstageSignalRConnectivityMessageNoServer", Culture);
        public static string BackstageSignalRConnectivityMessageUnkown => ResourceManager.GetString("BackstageSignalRConnectivityMessageUnkown", Culture);
        public static string ButtonChangeOrReinitializeDatasourceChangeText => ResourceManager.GetString("ButtonChangeOrReinitializeDatasourceChangeText", Culture);
        public static string ButtonChangeOrReinitializeDatasourceChangeTooltip => ResourceManager.GetString("ButtonChangeOrReinitializeDatasourceChangeTooltip", Culture);
        public static string ButtonChangeOrReinitializeDatasourceReinitText => ResourceManager.GetString("ButtonChangeOrReinitializeDatasourceReinitText", Culture);
        public static string ButtonChangeOrReinitializeDatasourceReinitTooltip => ResourceManager.GetString("ButtonChangeOrReinitializeDatasourceReinitTooltip", Culture);
        public static string ButtonDelete => ResourceManager.GetString("ButtonDelete", Culture);
        public static string ButtonDeleteImageQuestion => ResourceManager.GetString("ButtonDeleteImageQuestion", Culture);
        public static string ButtonDeleteImageQuestionTitle => ResourceManager.GetString("ButtonDeleteImageQuestionTitle", Culture);
        public static string ButtonDiscard => ResourceManager.GetString("ButtonDiscard", Culture);
        public static string ButtonDiscardChangesText => ResourceManager.GetString("ButtonDiscardChangesText", Culture);
        public static string ButtonDiscardChangesTitle => ResourceManager.GetString("ButtonDiscardChangesTitle", Culture);
        public static string ButtonSave => ResourceManager.GetString("ButtonSave", Culture);
        public static string CampagnFromToDisplayFormat => ResourceManager.GetString("CampagnFromToDisplayFormat", Culture);
        public static string CampaignFromDisplayFormat => ResourceManager.GetString("CampaignFromDisplayFormat", Culture);
        public static string CampaignToDisplayFormat => ResourceManager.GetString("CampaignToDisplayFormat", Culture);
        public static string ClientUpdate_Title => ResourceManager.GetString("ClientUpdate_Title", Culture);
        public static string CommonDialogOpen => ResourceManager.GetString("CommonDialogOpen", Culture);
        public static string CommonDialogSaveAs => ResourceManager.GetString("CommonDialogSaveAs", Culture);
        public static string ConfirmDeletingScheduledChangesQuestionText => ResourceManager.GetString("ConfirmDeletingScheduledChangesQuestionText", Culture);
        public static string ConfirmDeletingScheduledChangesQuestionTitle => ResourceManager.GetString("ConfirmDeletingScheduledChangesQuestionTitle", Culture);
        public static string CopyMoveTemplateMultiSelection => ResourceManager.GetString("CopyMoveTemplateMultiSelection", Culture);
        public static string DatabaseChangeWarningText => ResourceManager.GetString("DatabaseChangeWarningText", Culture);
        public static string DatabaseDontSyncAndRestart => ResourceManager.GetString("DatabaseDontSyncAndRestart", Culture);
        public static string DatabaseReinitText => ResourceManager.GetString("DatabaseReinitText", Culture);
        public static string DatabaseSyncAndRestart => ResourceManager.GetString("DatabaseSyncAndRestart", Culture);
        public static string DialogFileSizeToLarge => ResourceManager.GetString("DialogFileSizeToLarge", Culture);
        public static string DialogFileSizeToLargeCaption => ResourceManager.GetString("DialogFileSizeToLargeCaption", Culture);
        public static string DialogImageDimensionDifferent => ResourceManager.GetString("DialogImageDimensionDifferent", Culture);
        public static string DialogImageDimensionDifferentCaption => ResourceManager.GetString("DialogImageDimensionDifferentCaption", Culture);
        public static string ErrorTextNoCacheNoConnection => ResourceManager.GetString("ErrorTextNoCacheNoConnection", Culture);
        public static string FieldHereDefine => ResourceManager.GetString("FieldHereDefine", Culture);
        public static string FieldHereDefineLocked => ResourceManager.GetString("FieldHereDefineLocked", Culture);
        public static string FieldLanguageOrganization => ResourceManager.GetString("FieldLanguageOrganization", Culture);
        public static string FieldLanguageOrganizationSave => ResourceManager.GetString("FieldLanguageOrganizationSave", Culture);
        public static string FieldStandartLanguageOrganization => ResourceManager.GetString("FieldStandartLanguageOrganization", Culture);
        public static string FieldStandartLanguageProfil => ResourceManager.GetString("FieldStandartLanguageProfil", Culture);
        public static string FieldThisCheckbox => ResourceManager.GetString("FieldThisCheckbox", Culture);
        public static string FieldThisImage => ResourceManager.GetString("FieldThisImage", Culture);
        public static string FieldThisText => ResourceManager.GetString("FieldThisText", Culture);
        public static string FieldUnknownLanguage => ResourceManager.GetString("FieldUnknownLanguage", Culture);
        public static string FieldUserLanguage => ResourceManager.GetString("FieldUserLanguage", Culture);
        public static string FieldUserLanguageSave => ResourceManager.GetString("FieldUserLanguageSave", Culture);
        public static string FieldUserLanguageSaveAndLocked => ResourceManager.GetString("FieldUserLanguageSaveAndLocked", Culture);
        public static string FieldUserLanguageSaveAndLockedDefine => ResourceManager.GetString("FieldUserLanguageSaveAndLockedDefine", Culture);
        public static string HeaderTextCheckUserData => ResourceManager.GetString("HeaderTextCheckUserData", Culture);
        public static string JumpListExitJalneTro => ResourceManager.GetString("JumpListExitJalneTro", Culture);
        public static string MenuItemUserProfileAdministration => ResourceManager.GetString("MenuItemUserProfileAdministration", Culture);
        public static string MessageBoxProfileNotFoundText => ResourceManager.GetString("MessageBoxProfileNotFoundText", Culture);
        public static string MessageBoxProfileNotFoundTitle => ResourceManager.GetString("MessageBoxProfileNotFoundTitle", Culture);
        public static string MessageBoxTemplateNotFoundText => ResourceManager.GetString("MessageBoxTemplateNotFoundText", Culture);
        public static string MessageBoxTemplateNotFoundTitle => ResourceManager.GetString("MessageBoxTemplateNotFoundTitle", Culture);
        public static string MessageBoxTextChangeGroupPermissions => ResourceManager.GetString("MessageBoxTextChangeGroupPermissions", Culture);
        public static string MessageBoxTextConnectError => ResourceManager.GetString("MessageBoxTextConnectError", Culture);
        public static string MessageBoxTextEditConfigurationError => ResourceManager.GetString("MessageBoxTextEditConfigurationError", Culture);
        public static string MessageBoxTextInvalidConfiguration => ResourceManager.GetString("MessageBoxTextInvalidConfiguration", Culture);
        public static string MessageBoxTextLanguageNotSupported => ResourceManager.GetString("MessageBoxTextLanguageNotSupported", Culture);
        public static string MessageBoxTitleChangeGroupPermissions => ResourceManager.GetString("MessageBoxTitleChangeGroupPermissions", Culture);
        public static string MessageBoxTitleConfigurationError => ResourceManager.GetString("MessageBoxTitleConfigurationError", Culture);
        public static string MessageBoxTitleInvalidConfiguration => ResourceManager.GetString("MessageBoxTitleInvalidConfiguration", Culture);
        public static string MessageCancel => ResourceManager.GetString("MessageCancel", Culture);
        public static string MessageDirtyDataCancelQuestion => ResourceManager.GetString("MessageDirtyDataCancelQuestion", Culture);
        public static string MessageDirtyDataSaveQuestion => ResourceManager.GetString("MessageDirtyDataSaveQuestion", Culture);
        public static string MessageNoAccountsForRole => ResourceManager.GetString("MessageNoAccountsForRole", Culture);
        public static string MessageNoEditInOfflineMode => ResourceManager.GetString("MessageNoEditInOfflineMode", Culture);
        public static string MessageSave => ResourceManager.GetString("MessageSave", Culture);
        public static string MessageSaveCurrentVersionOrganizationUnitWhileScheduledExistsQuestion => ResourceManager.GetString("MessageSaveCurrentVersionOrganizationUnitWhileScheduledExistsQuestion", Culture);
        public static string NavigationItemAddIns => ResourceManager.GetString("NavigationItemAddIns", Culture);
        public static string NavigationItemAuthorization => ResourceManager.GetString("NavigationItemAuthorization", Culture);
        public static string NavigationItemOrganization => ResourceManager.GetString("NavigationItemOrganization", Culture);
        public static string NavigationItemSetting => ResourceManager.GetString("NavigationItemSetting", Culture);
        public static string NavigationItemTags => ResourceManager.GetString("NavigationItemTags", Culture);
        public static string NoOrganizationUnitWarning => ResourceManager.GetString("NoOrganizationUnitWarning", Culture);
        public static string NoOrganizationUnitWarningFixButton => ResourceManager.GetString("NoOrganizationUnitWarningFixButton", Culture);
        public static string NotifyIconAddInsBooklet => ResourceManager.GetString("NotifyIconAddInsBooklet", Culture);
        public static string NotifyIconAddInsExcel => ResourceManager.GetString("NotifyIconAddInsExcel", Culture);
        public static string NotifyIconAddInsLaw => ResourceManager.GetString("NotifyIconAddInsLaw", Culture);
        public static string NotifyIconAddInsMenuItem => ResourceManager.GetString("NotifyIconAddInsMenuItem", Culture);
        public static string NotifyIconAddInsOutlook => ResourceManager.GetString("NotifyIconAddInsOutlook", Culture);
        public static string NotifyIconAddInsPowerPoint => ResourceManager.GetString("NotifyIconAddInsPowerPoint", Culture);
        public static string NotifyIconAddInsWord => ResourceManager.GetString("NotifyIconAddInsWord", Culture);
        public static string NotifyIconBallonTextOffline => ResourceManager.GetString("NotifyIconBallonTextOffline", Culture);
        public static string NotifyIconBallonTextService => ResourceManager.GetString("NotifyIconBallonTextService", Culture);
        public static string NotifyIconBallonTitle => ResourceManager.GetString("NotifyIconBallonTitle", Culture);
        public static string NotifyIconBalloonTextNotAuthenticated => ResourceManager.GetString("NotifyIconBalloonTextNotAuthenticated", Culture);
        public static string NotifyIconBalloonTextNotAuthorized => ResourceManager.GetString("NotifyIconBalloonTextNotAuthorized", Culture);
        public static string NotifyIconMenuConnect => ResourceManager.GetString("NotifyIconMenuConnect", Culture);
        public static string NotifyIconMenuGoOffline => ResourceManager.GetString("NotifyIconMenuGoOffline", Culture);
        public static string NotifyIconMenuGoOfflineForever => ResourceManager.GetString("NotifyIconMenuGoOfflineForever", Culture);
        public static string NotifyIconMenuGoOfflineShort => ResourceManager.GetString("NotifyIconMenuGoOfflineShort", Culture);
        public static string NotifyIconMenuGoOfflineToday => ResourceManager.GetString("NotifyIconMenuGoOfflineToday", Culture);
        public static string NotifyIconMenuShutdown => ResourceManager.GetString("NotifyIconMenuShutdown", Culture);
        public static string NotifyIconMenuSync => ResourceManager.GetString("NotifyIconMenuSync", Culture);
        public static string NotifyIconNoAddInsInstalled => ResourceManager.GetString("NotifyIconNoAddInsInstalled", Culture);
        public static string OpenFileDialogFilterBmp => ResourceManager.GetString("OpenFileDialogFilterBmp", Culture);
        public static string OpenFileDialogFilterGif => ResourceManager.GetString("OpenFileDialogFilterGif", Culture);
        public static string OpenFileDialogFilterImages => ResourceManager.GetString("OpenFileDialogFilterImages", Culture);
        public static string OpenFileDialogFilterJpg => ResourceManager.GetString("OpenFileDialogFilterJpg", Culture);
        public static string OpenFileDialogFilterPng => ResourceManager.GetString("OpenFileDialogFilterPng", Culture);
        public static string OpenFileDialogFilterTiff => ResourceManager.GetString("OpenFileDialogFilterTiff", Culture);
        public static string OpenFileDialogFilterWmf => ResourceManager.GetString("OpenFileDialogFilterWmf", Culture);
        public static string OrangizationMenuProfileName => ResourceManager.GetString("OrangizationMenuProfileName", Culture);
        public static string OrangizationMenuUserName => ResourceManager.GetString("OrangizationMenuUserName", Culture);
        public static string OrganizationControllerDeleteOrgQuestion => ResourceManager.GetString("OrganizationControllerDeleteOrgQuestion", Culture);
        public static string OrganizationControllerDeleteOrgQuestionTitle => ResourceManager.GetString("OrganizationControllerDeleteOrgQuestionTitle", Culture);
        public static string OrganizationUnitControllerOrganizationName => ResourceManager.GetString("OrganizationUnitControllerOrganizationName", Culture);
        public static string PreviewFileFilter => ResourceManager.GetString("PreviewFileFilter", Culture);
        public static string ProfileControllerDeleteProfileQuestion => ResourceManager.GetString("ProfileControllerDeleteProfileQuestion", Culture);
        public static string ProfileControllerDeleteProfileQuestionTitle => ResourceManager.GetString("ProfileControllerDeleteProfileQuestionTitle", Culture);
        public static string RibbonButtonAddSecurityGroup => ResourceManager.GetString("RibbonButtonAddSecurityGroup", Culture);
        public static string RibbonButtonAddSecurityGroupToolTip => ResourceManager.GetString("RibbonButtonAddSecurityGroupToolTip", Culture);
        public static string RibbonButtonDelete => ResourceManager.GetString("RibbonButtonDelete", Culture);
        public static string RibbonButtonDeleteToolTip => ResourceManager.GetString("RibbonButtonDeleteToolTip", Culture);
        public static string RibbonButtonDistribute_CompletionMessage_Completed => ResourceManager.GetString("RibbonButtonDistribute_CompletionMessage_Completed", Culture);
        public static string RibbonButtonDistribute_CompletionMessage_Progress => ResourceManager.GetString("RibbonButtonDistribute_CompletionMessage_Progress", Culture);
        public static string RibbonButtonDistribute_CompletionMessage_Title => ResourceManager.GetString("RibbonButtonDistribute_CompletionMessage_Title", Culture);
        public static string RibbonButtonEdit => ResourceManager.GetString("RibbonButtonEdit", Culture);
        public static string RibbonButtonEditToolTip => ResourceManager.GetString("RibbonButtonEditToolTip", Culture);
        public static string RibbonButtonInsert => ResourceManager.GetString("RibbonButtonInsert", Culture);
        public static string RibbonButtonInsertToolTip => ResourceManager.GetString("RibbonButtonInsertToolTip", Culture);
        public static string RibbonButtonOpenGlobalConfiguration => ResourceManager.GetString("RibbonButtonOpenGlobalConfiguration", Culture);
        public static string RibbonButtonOpenGlobalConfigurationTooltip => ResourceManager.GetString("RibbonButtonOpenGlobalConfigurationTooltip", Culture);
        public static string RibbonButtonOpenGlobalTranslation => ResourceManager.GetString("RibbonButtonOpenGlobalTranslation", Culture);
        public static string RibbonButtonRemoveSecurityGroup => ResourceManager.GetString("RibbonButtonRemoveSecurityGroup", Culture);
        public static string RibbonButtonRemoveSecurityGroupToolTip => ResourceManager.GetString("RibbonButtonRemoveSecurityGroupToolTip", Culture);
        public static string RibbonButtonTitleAddImage => ResourceManager.GetString("RibbonButtonTitleAddImage", Culture);
        public static string RibbonButtonTitleAddImageToolTip => ResourceManager.GetString("RibbonButtonTitleAddImageToolTip", Culture);
        public static string RibbonButtonTitleAddToFavorites => ResourceManager.GetString("RibbonButtonTitleAddToFavorites", Culture);
        public static string RibbonButtonTitleAssignAdUser => ResourceManager.GetString("RibbonButtonTitleAssignAdUser", Culture);
        public static string RibbonButtonTitleAssignOrganizationUnit => ResourceManager.GetString("RibbonButtonTitleAssignOrganizationUnit", Culture);
        public static string RibbonButtonTitleAssignOrganizationUnitToolTip => ResourceManager.GetString("RibbonButtonTitleAssignOrganizationUnitToolTip", Culture);
        public static string RibbonButtonTitleCancelProcessing => ResourceManager.GetString("RibbonButtonTitleCancelProcessing", Culture);
        public static string RibbonButtonTitleCancelProcessingToolTip => ResourceManager.GetString("RibbonButtonTitleCancelProcessingToolTip", Culture);
        public static string RibbonButtonTitleChangeScheduleDate => ResourceManager.GetString("RibbonButtonTitleChangeScheduleDate", Culture);
        public static string RibbonButtonTitleChangeScheduleDateToolTip => ResourceManager.GetString("RibbonButtonTitleChangeScheduleDateToolTip", Culture);
        public static string RibbonButtonTitleCopyMoveTemplate => ResourceManager.GetString("RibbonButtonTitleCopyMoveTemplate", Culture);
        public static string RibbonButtonTitleCopyMoveTemplateMultiSelect => ResourceManager.GetString("RibbonButtonTitleCopyMoveTemplateMultiSelect", Culture);
        public static string RibbonButtonTitleCopyMoveTemplateToolTip => ResourceManager.GetString("RibbonButtonTitleCopyMoveTemplateToolTip", Culture);
        public static string RibbonButtonTitleCopyMoveTemplateToolTipMultiSelect => ResourceManager.GetString("RibbonButtonTitleCopyMoveTemplateToolTipMultiSelect", Culture);
        public static string RibbonButtonTitleCopyProfile => ResourceManager.GetString("RibbonButtonTitleCopyProfile", Culture);
        public static string RibbonButtonTitleCopyProfileToolTip => ResourceManager.GetString("RibbonButtonTitleCopyProfileToolTip", Culture);
        public static string RibbonButtonTitleCopyUser => ResourceManager.GetString("RibbonButtonTitleCopyUser", Culture);
        public static string RibbonButtonTitleCreateChild => ResourceManager.GetString("RibbonButtonTitleCreateChild", Culture);
        public static string RibbonButtonTitleCreateChildToolTip => ResourceManager.GetString("RibbonButtonTitleCreateChildToolTip", Culture);
        public static string RibbonButtonTitleCreateSibling => ResourceManager.GetString("RibbonButtonTitleCreateSibling", Culture);
        public static string RibbonButtonTitleCreateSiblingToolTip => ResourceManager.GetString("RibbonButtonTitleCreateSiblingToolTip", Culture);
        public static string RibbonButtonTitleDefaultEmailProfile => ResourceManager.GetString("RibbonButtonTitleDefaultEmailProfile", Culture);
        public static string RibbonButtonTitleDelete => ResourceManager.GetString("RibbonButtonTitleDelete", Culture);
        public static string RibbonButtonTitleDeleteAsFavoritesButton => ResourceManager.GetString("RibbonButtonTitleDeleteAsFavoritesButton", Culture);
        public static string RibbonButtonTitleDeleteImage => ResourceManager.GetString("RibbonButtonTitleDeleteImage", Culture);
        public static string RibbonButtonTitleDeleteImageToolTip => ResourceManager.GetString("RibbonButtonTitleDeleteImageToolTip", Culture);
        public static string RibbonButtonTitleDeleteProfile => ResourceManager.GetString("RibbonButtonTitleDeleteProfile", Culture);
        public static string RibbonButtonTitleDeleteProfileToolTip => ResourceManager.GetString("RibbonButtonTitleDeleteProfileToolTip", Culture);
        public static string RibbonButtonTitleDeleteTemplate => ResourceManager.GetString("RibbonButtonTitleDeleteTemplate", Culture);
        public static string RibbonButtonTitleDeleteTemplateMultiSelect => ResourceManager.GetString("RibbonButtonTitleDeleteTemplateMultiSelect", Culture);
        public static string RibbonButtonTitleDeleteTemplateToolTip => ResourceManager.GetString("RibbonButtonTitleDeleteTemplateToolTip", Culture);
        public static string RibbonButtonTitleDeleteTemplateToolTipMultiSelect => ResourceManager.GetString("RibbonButtonTitleDeleteTemplateToolTipMultiSelect", Culture);
        public static string RibbonButtonTitleDeleteToolTip => ResourceManager.GetString("RibbonButtonTitleDeleteToolTip", Culture);
        public static string RibbonButtonTitleDeleteUser => ResourceManager.GetString("RibbonButtonTitleDeleteUser", Culture);
        public static string RibbonButtonTitleDesktopShortcutButton => ResourceManager.GetString("RibbonButtonTitleDesktopShortcutButton", Culture);
        public static string RibbonButtonTitleDiscardScheduledChanges => ResourceManager.GetString("RibbonButtonTitleDiscardScheduledChanges", Culture);
        public static string RibbonButtonTitleDiscardScheduledChangesToolTip => ResourceManager.GetString("RibbonButtonTitleDiscardScheduledChangesToolTip", Culture);
        public static string RibbonButtonTitleDistribute => ResourceManager.GetString("RibbonButtonTitleDistribute", Culture);
        public static string RibbonButtonTitleEditGroup => ResourceManager.GetString("RibbonButtonTitleEditGroup", Culture);
        public static string RibbonButtonTitleEditGroupToolTip => ResourceManager.GetString("RibbonButtonTitleEditGroupToolTip", Culture);
        public static string RibbonButtonTitleEditTemplate => ResourceManager.GetString("RibbonButtonTitleEditTemplate", Culture);
        public static string RibbonButtonTitleEditTemplateToolTip => ResourceManager.GetString("RibbonButtonTitleEditTemplateToolTip", Culture);
        public static string RibbonButtonTitleExportImage => ResourceManager.GetString("RibbonButtonTitleExportImage", Culture);
        public static string RibbonButtonTitleExportImageToolTip => ResourceManager.GetString("RibbonButtonTitleExportImageToolTip", Culture);
        public static string RibbonButtonTitleGroupPermissions => ResourceManager.GetString("RibbonButtonTitleGroupPermissions", Culture);
        public static string RibbonButtonTitleLock => ResourceManager.GetString("RibbonButtonTitleLock", Culture);
        public static string RibbonButtonTitleLockToolTip => ResourceManager.GetString("RibbonButtonTitleLockToolTip", Culture);
        public static string RibbonButtonTitleManageSignatureProfile => ResourceManager.GetString("RibbonButtonTitleManageSignatureProfile", Culture);
        public static string RibbonButtonTitleNewDocument => ResourceManager.GetString("RibbonButtonTitleNewDocument", Culture);
        public static string RibbonButtonTitleNewProfile => ResourceManager.GetString("RibbonButtonTitleNewProfile", Culture);
        public static string RibbonButtonTitleNewProfileToolTip => ResourceManager.GetString("RibbonButtonTitleNewProfileToolTip", Culture);
        public static string RibbonButtonTitleNewTemplate => ResourceManager.GetString("RibbonButtonTitleNewTemplate", Culture);
        public static string RibbonButtonTitleNewTemplateToolTip => ResourceManager.GetString("RibbonButtonTitleNewTemplateToolTip", Culture);
        public static string RibbonButtonTitleNewUser => ResourceManager.GetString("RibbonButtonTitleNewUser", Culture);
        public static string RibbonButtonTitlePermission => ResourceManager.GetString("RibbonButtonTitlePermission", Culture);
        public static string RibbonButtonTitlePermissionToolTip => ResourceManager.GetString("RibbonButtonTitlePermissionToolTip", Culture);
        public static string RibbonButtonTitleSave => ResourceManager.GetString("RibbonButtonTitleSave", Culture);
        public static string RibbonButtonTitleSaveToolTip => ResourceManager.GetString("RibbonButtonTitleSaveToolTip", Culture);
        public static string RibbonButtonTitleScheduleChanges => ResourceManager.GetString("RibbonButtonTitleScheduleChanges", Culture);
        public static string RibbonButtonTitleScheduleChangesToolTip => ResourceManager.GetString("RibbonButtonTitleScheduleChangesToolTip", Culture);
        public static string RibbonButtonTitleShareProfile => ResourceManager.GetString("RibbonButtonTitleShareProfile", Culture);
        public static string RibbonButtonTitleShareProfileToolTip => ResourceManager.GetString("RibbonButtonTitleShareProfileToolTip", Culture);
        public static string RibbonButtonTitleTemplateDetails => ResourceManager.GetString("RibbonButtonTitleTemplateDetails", Culture);
        public static string RibbonButtonTitleTemplateDown => ResourceManager.GetString("RibbonButtonTitleTemplateDown", Culture);
        public static string RibbonButtonTitleTemplateDownToolTip => ResourceManager.GetString("RibbonButtonTitleTemplateDownToolTip", Culture);
        public static string RibbonButtonTitleTemplateUp => ResourceManager.GetString("RibbonButtonTitleTemplateUp", Culture);
        public static string RibbonButtonTitleTemplateUpToolTip => ResourceManager.GetString("RibbonButtonTitleTemplateUpToolTip", Culture);
        public static string RibbonButtonTitleTransferOfFather => ResourceManager.GetString("RibbonButtonTitleTransferOfFather", Culture);
        public static string RibbonButtonTitleTransferOfFatherToolTip => ResourceManager.GetString("RibbonButtonTitleTransferOfFatherToolTip", Culture);
        public static string RibbonButtonTooltipDefaultEmailProfile => ResourceManager.GetString("RibbonButtonTooltipDefaultEmailProfile", Culture);
        public static string RibbonButtonTooltipDistribute => ResourceManager.GetString("RibbonButtonTooltipDistribute", Culture);
        public static string RibbonButtonTooltipGroupPermissions => ResourceManager.GetString("RibbonButtonTooltipGroupPermissions", Culture);
        public static string RibbonGroupOrganizationFieldOptionsHeader => ResourceManager.GetString("RibbonGroupOrganizationFieldOptionsHeader", Culture);
        public static string RibbonGroupOrganizationManagementHeader => ResourceManager.GetString("RibbonGroupOrganizationManagementHeader", Culture);
        public static string RibbonGroupOrganizationUnitHeader => ResourceManager.GetString("RibbonGroupOrganizationUnitHeader", Culture);
        public static string RibbonGroupProfileHeader => ResourceManager.GetString("RibbonGroupProfileHeader", Culture);
        public static string RibbonGroupScheduling => ResourceManager.GetString("RibbonGroupScheduling", Culture);
        public static string RibbonMenuButtonLabelForeignProfiles => ResourceManager.GetString("RibbonMenuButtonLabelForeignProfiles", Culture);
        public static string RibbonMenuButtonLabelOwnProfiles => ResourceManager.GetString("RibbonMenuButtonLabelOwnProfiles", Culture);
        public static string RibbonTabHeaderOrganization => ResourceManager.GetString("RibbonTabHeaderOrganization", Culture);
        public static string RibbonTabHeaderSettings => ResourceManager.GetString("RibbonTabHeaderSettings", Culture);
        public static string ScheduleChangesSelectDateDialogDateLabel => ResourceManager.GetString("ScheduleChangesSelectDateDialogDateLabel", Culture);
        public static string ScheduleChangesSelectDateDialogSelectFuture => ResourceManager.GetString("ScheduleChangesSelectDateDialogSelectFuture", Culture);
        public static string ScheduleChangesSelectDateDialogText => ResourceManager.GetString("ScheduleChangesSelectDateDialogText", Culture);
        public static string ScheduleChangesSelectDateDialogTextExisting => ResourceManager.GetString("ScheduleChangesSelectDateDialogTextExisting", Culture);
        public static string ScheduleChangesSelectDateDialogTitle => ResourceManager.GetString("ScheduleChangesSelectDateDialogTitle", Culture);
        public static string ScheduledChangesGoToCurrentButton => ResourceManager.GetString("ScheduledChangesGoToCurrentButton", Culture);
        public static string ScheduledChangesGoToScheduledButton => ResourceManager.GetString("ScheduledChangesGoToScheduledButton", Culture);
        public static string ScheduledChangesHintCurrent => ResourceManager.GetString("ScheduledChangesHintCurrent", Culture);
        public static string ScheduledChangesHintScheduled => ResourceManager.GetString("ScheduledChangesHintScheduled", Culture);
        public static string ServerErrorText => ResourceManager.GetString("ServerErrorText", Culture);
        public static string ServerErrorTitle => ResourceManager.GetString("ServerErrorTitle", Culture);
        public static string ServiceVersionUnknown => ResourceManager.GetString("ServiceVersionUnknown", Culture);
        public static string SharedProfileTooltipAsAuthor => ResourceManager.GetString("SharedProfileTooltipAsAuthor", Culture);
        public static string SharedProfileTooltipOnBehalfOf => ResourceManager.GetString("SharedProfileTooltipOnBehalfOf", Culture);
        public static string ShortcutCreateDocument => ResourceManager.GetString("ShortcutCreateDocument", Culture);
        public static string ShortcutCreated => ResourceManager.GetString("ShortcutCreated", Culture);
        public static string ShortcutCreationFailed => ResourceManager.GetString("ShortcutCreationFailed", Culture);
        public static string SortcutCreateTitle => ResourceManager.GetString("SortcutCreateTitle", Culture);
        public static string SplashScreenDisclaimer => ResourceManager.GetString("SplashScreenDisclaimer", Culture);
        public static string SplashScreenInitialization => ResourceManager.GetString("SplashScreenInitialization", Culture);
        public static string SplashScreenPreparingForFirstUse => ResourceManager.GetString("SplashScreenPreparingForFirstUse", Culture);
        public static string SplashScreenVersion => ResourceManager.GetString("SplashScreenVersion", Culture);
        public static string TabGroupHeaderFieldOptions => ResourceManager.GetString("TabGroupHeaderFieldOptions", Culture);
        public static string TabGroupHeaderSettings => ResourceManager.GetString("TabGroupHeaderSettings", Culture);
        public static string TagAdministrationNoUsage => ResourceManager.GetString("TagAdministrationNoUsage", Culture);
        public static string TagAdministrationUsageDetailFormat => ResourceManager.GetString("TagAdministrationUsageDetailFormat", Culture);
        public static string TagAdministrationUsageFormat => ResourceManager.GetString("TagAdministrationUsageFormat", Culture);
        public static string TestManagerWindow_StatusNotStarted => ResourceManager.GetString("TestManagerWindow_StatusNotStarted", Culture);
        public static string TestManagerWindow_StatusResultsNoDiffButFault => ResourceManager.GetString("TestManagerWindow_StatusResultsNoDiffButFault", Culture);
        public static string TestManagerWindow_StatusResultsSuccess => ResourceManager.GetString("TestManagerWindow_StatusResultsSuccess", Culture);
        public static string TestManagerWindow_StatusResultsWithDiff => ResourceManager.GetString("TestManagerWindow_StatusResultsWithDiff", Culture);
        public static string TestManagerWindow_StatusRunAll => ResourceManager.GetString("TestManagerWindow_StatusRunAll", Culture);
        public static string TestManagerWindow_StatusSingleTestCase => ResourceManager.GetString("TestManagerWindow_StatusSingleTestCase", Culture);
        public static string TemplateDetailViewModelQuestionTemplateDelete => ResourceManager.GetString("TemplateDetailViewModelQuestionTemplateDelete", Culture);
        public static string TemplateDetailViewModelTemplateDelete => ResourceManager.GetString("TemplateDetailViewModelTemplateDelete", Culture);
        public static string TemplateInvisibleOutsideOfAdminMode => ResourceManager.GetString("TemplateInvisibleOutsideOfAdminMode", Culture);
        public static string TemplateInvisibleOutsideOfAdminModeReason => ResourceManager.GetString("TemplateInvisibleOutsideOfAdminModeReason", Culture);
        public static string TemplateInvisibleOutsideOfAdminModeReason_DueToWindowsClientVisibilitySetting => ResourceManager.GetString("TemplateInvisibleOutsideOfAdminModeReason_DueToWindowsClientVisibilitySetting", Culture);
        public static string TemplateInvisibleOutsideOfAdminModeReason_InvisibleForCurrentOrganizationUnitOfProfile => ResourceManager.GetString("TemplateInvisibleOutsideOfAdminModeReason_InvisibleForCurrentOrganizationUnitOfProfile", Culture);
        public static string TemplateInvisibleOutsideOfAdminModeReason_IsSubTemplate => ResourceManager.GetString("TemplateInvisibleOutsideOfAdminModeReason_IsSubTemplate", Culture);
        public static string TemplateInvisibleOutsideOfAdminModeReason_LackUsingPermissions => ResourceManager.GetString("TemplateInvisibleOutsideOfAdminModeReason_LackUsingPermissions", Culture);
        public static string TemplateInvisibleOutsideOfAdminModeReason_MetaTemplateInvisibleForUsers => ResourceManager.GetString("TemplateInvisibleOutsideOfAdminModeReason_MetaTemplateInvisibleForUsers", Culture);
        public static string TemplateInvisibleOutsideOfAdminModeReason_NotAvailableInDocumentLanguage => ResourceManager.GetString("TemplateInvisibleOutsideOfAdminModeReason_NotAvailableInDocumentLanguage", Culture);
        public static string TemplateInvisibleOutsideOfAdminModeReason_StateIsNotReleased => ResourceManager.GetString("TemplateInvisibleOutsideOfAdminModeReason_StateIsNotReleased", Culture);
        public static string TemplateInvisibleOutsideOfAdminModeReasons => ResourceManager.GetString("TemplateInvisibleOutsideOfAdminModeReasons", Culture);
        public static string TemplateListSearchResults => ResourceManager.GetString("TemplateListSearchResults", Culture);
        public static string TemplatePickerDefaultFilterTitle => ResourceManager.GetString("TemplatePickerDefaultFilterTitle", Culture);
        public static string TemplatePickerFilterAnd => ResourceManager.GetString("TemplatePickerFilterAnd", Culture);
        public static string TemplatePickerFilterTooltip => ResourceManager.GetString("TemplatePickerFilterTooltip", Culture);
        public static string TemplatePickerTitle => ResourceManager.GetString("TemplatePickerTitle", Culture);
        public static string TemplatePickerTitle_Designer => ResourceManager.GetString("TemplatePickerTitle_Designer", Culture);
        public static string TextBlockCreateTitle => ResourceManager.GetString("TextBlockCreateTitle", Culture);
        public static string TextBlockCustomizableFieldHeader => ResourceManager.GetString("TextBlockCustomizableFieldHeader", Culture);
        public static string TextBlockModifiedTitle => ResourceManager.GetString("TextBlockModifiedTitle", Culture);
        public static string TextBlockUserTitle => ResourceManager.GetString("TextBlockUserTitle", Culture);
        public static string TextBoxProfileHeader => ResourceManager.GetString("TextBoxProfileHeader", Culture);
        public static string TitleSettingsAuthorization => ResourceManager.GetString("TitleSettingsAuthorization", Culture);
        public static string ToolTipEditOuTitleOnCurrentVersion => ResourceManager.GetString("ToolTipEditOuTitleOnCurrentVersion", Culture);
        public static string UserControllerDeleteUserQuestion => ResourceManager.GetString("UserControllerDeleteUserQuestion", Culture);
        public static string UserControllerDeleteUserQuestionTitle => ResourceManager.GetString("UserControllerDeleteUserQuestionTitle", Culture);
        public static string UserProfileAdminLinkAD => ResourceManager.GetString("UserProfileAdminLinkAD", Culture);
        public static string UserProfileAdminLinkADTitle => ResourceManager.GetString("UserProfileAdminLinkADTitle", Culture);
        public static string UserProfileAdminSaveProfileError => ResourceManager.GetString("UserProfileAdminSaveProfileError", Culture);
        public static string UserProfileAdminSaveProfileOUMissing => ResourceManager.GetString("UserProfileAdminSaveProfileOUMissing", Culture);
        public static string UserProfileAdminSaveProfileTitle => ResourceManager.GetString("UserProfileAdminSaveProfileTitle", Culture);
        public static string UserProfileAdminSaveTitle => ResourceManager.GetString("UserProfileAdminSaveTitle", Culture);
        public static string UserProfileAdminSaveUserADUserMissing => ResourceManager.GetString("UserProfileAdminSaveUserADUserMissing", Culture);
        public static string UserProfileAdminSaveUserError => ResourceManager.GetString("UserProfileAdminSaveUserError", Culture);
        public static string UserProfileAdminSaveUserSIDAlreadyExists => ResourceManager.GetString("UserProfileAdminSaveUserSIDAlreadyExists", Culture);
        public static string UserProfileAdminSaveUserTitle => ResourceManager.GetString("UserProfileAdminSaveUserTitle", Culture);
        public static string UserProfileAdminSearchNoUserFound => ResourceManager.GetString("UserProfileAdminSearchNoUserFound", Culture);
        public static string UserProfileAdminSearchToManyHits => ResourceManager.GetString("UserProfileAdminSearchToManyHits", Culture);
        public static string UserProfileAdminSearchUserTitle => ResourceManager.GetString("UserProfileAdminSearchUserTitle", Culture);
        public static string UserProfleAdminFunctionOnlyOnlineAvailable => ResourceManager.GetString("UserProfleAdminFunctionOnlyOnlineAvailable", Culture);
        public static string ValidationFieldRequired => ResourceManager.GetString("ValidationFieldRequired", Culture);
        public static string Version => ResourceManager.GetString("Version", Culture);
        public static string WaitDialogMessageComposingDocument => ResourceManager.GetString("WaitDialogMessageComposingDocument", Culture);
        public static string WaitDialogMessageSynchronizeData => ResourceManager.GetString("WaitDialogMessageSynchronizeData", Culture);
        public static string WindowTemplateGroupQuestionDelete => ResourceManager.GetString("WindowTemplateGroupQuestionDelete", Culture);
        public static string WindowTemplateGroupQuestionTitle => ResourceManager.GetString("WindowTemplateGroupQuestionTitle", Culture);
        public static string WindowTitleOrganizationUnitAssignment => ResourceManager.GetString("WindowTitleOrganizationUnitAssignment", Culture);
        public static string XmlEditorTabGlobalConfig => ResourceManager.GetString("XmlEditorTabGlobalConfig", Culture);
        public static string XmlEditorTabGlobalTranslation => ResourceManager.GetString("XmlEditorTabGlobalTranslation", Culture);
        public static string XmlEditorWarningGlobalText => ResourceManager.GetString("XmlEditorWarningGlobalText", Culture);
        public static string XmlEditorWarningGlobalTitle => ResourceManager.GetString("XmlEditorWarningGlobalTitle", Culture);

        /// <summary>
        /// The symbol of image fields and the tray icons of JalneTro and JalneTro Mail: a framed square in one colour.
        /// </summary>
        public static System.Drawing.Bitmap FieldDefinitionTypImage => Square(16, System.Drawing.Color.SteelBlue);
        public static System.Drawing.Bitmap icon_Offixx_invers_32 => Square(32, System.Drawing.Color.White);
        public static System.Drawing.Bitmap icon_OffixxMail_invers_32 => Square(32, System.Drawing.Color.Gold);

        private static System.Drawing.Bitmap Square(int size, System.Drawing.Color color)
        {
            var image = new System.Drawing.Bitmap(size, size);
            using (var graphics = System.Drawing.Graphics.FromImage(image))
            {
                graphics.Clear(color);
                graphics.DrawRectangle(System.Drawing.Pens.DimGray, 0, 0, size - 1, size - 1);
            }
            return image;
        }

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
