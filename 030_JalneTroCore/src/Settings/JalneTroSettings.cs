using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;

namespace JalneTro.Core.Settings
{
    /// <summary>
    /// The per-user settings of the client and the add-ins, read through
    /// JalneTroSettingsProvider&lt;JalneTroSettings&gt;. Several values are taken over from the
    /// server on every sync.
    /// </summary>
    public class JalneTroSettings
    {
        [DefaultValue(1033)]
        [Description("Language of the user interface (LCID)")]
        public int CurrentUiLanguageId { get; set; }

        [DefaultValue(1033)]
        [Description("Language of the user interface the server prescribes (LCID)")]
        public int DefaultUiLanguageId { get; set; }

        [DefaultValue(1033)]
        [Description("Language of new documents (LCID)")]
        public int CurrentDocumentLanguageId { get; set; }

        [DefaultValue(1033)]
        [Description("Default document language (LCID)")]
        public int DefaultDocumentLanguageLcid { get; set; }

        [DefaultValue(1033)]
        [Description("Language of e-mails and signatures (LCID)")]
        public int CurrentEmailLanguageId { get; set; }

        [Description("Profile used when a document names none")]
        public Guid DefaultProfileId { get; set; }

        [Description("Campaign the user prefers in e-mail signatures")]
        public Guid PreferredEmailCampaignId { get; set; }

        [Description("How many campaigns the Outlook add-in offers; 0 means 5")]
        public int NumberOfCampaignsInOutlookAddin { get; set; }

        [Description("Name of the active skin")]
        public string ActiveSkin { get; set; }

        [Description("Skin color set on the server")]
        public string ServerSkinColor { get; set; }

        [Description("Help link set on the server")]
        public string CustomHelpLink { get; set; }

        [Description("Help title set on the server")]
        public string CustomHelpTitle { get; set; }

        [Description("Use the print module of the output management")]
        public bool UsePrintModule { get; set; }

        [Description("Printer priorities as 'printer name|priority'")]
        public List<string> PrinterPriority { get; set; }

        [Description("Read the template id from the document properties")]
        public bool ReadTemplateIdFromDocumentProperty { get; set; }

        [Description("Save recipients in Outlook")]
        public bool SaveRecipientsInOutlook { get; set; }

        [Description("Template group selected last")]
        public Guid SelectedTemplateGroupId { get; set; }

        [Description("Label template used last")]
        public Guid LastUsedLabelTemplate { get; set; }

        [Description("Label numbers used last")]
        public List<int> LastUsedLabels { get; set; }

        [Description("Snippet hot keys set on the server")]
        public string SnippetHotKeyConfig { get; set; }

        [DefaultValue(true)]
        [Description("Render the user interface with the graphics card")]
        public bool HardwareRendering { get; set; }

        [Description("Minutes between two synchronizations")]
        public double SynchronizationInterval { get; set; }

        [Description("Longest delay of the first synchronization after start, in minutes")]
        public double SynchronizationMaxDelayAfterStart { get; set; }

        [Description("Edit templates as template administrator")]
        public bool TemplateAdminMode { get; set; }

        [Description("Template details shown in the template list")]
        public bool TemplateDetailsButtonChecked { get; set; }

        [DefaultValue(100)]
        [Description("Largest number of users listed at once")]
        public int MaxUserListCount { get; set; }

        [Description("Template rules shared by the template editors; none when not set")]
        public SharedTemplateSettings SharedTemplateSettings { get; set; }

        public double WindowTop { get; set; }

        public double WindowLeft { get; set; }

        public double WindowHeight { get; set; }

        public double WindowWidth { get; set; }

        public WindowState WindowState { get; set; }

        [DefaultValue(800)]
        [Description("Height of the template editor window")]
        public double TemplateEditorWindowHeight { get; set; }

        [DefaultValue(1200)]
        [Description("Width of the template editor window")]
        public double TemplateEditorWindowWidth { get; set; }

        [DefaultValue(600)]
        [Description("Height of the global configuration window")]
        public double GlobalConfigurationProviderWindowHeight { get; set; }

        [DefaultValue(900)]
        [Description("Width of the global configuration window")]
        public double GlobalConfigurationProviderWindowWidth { get; set; }

        [DefaultValue(600)]
        [Description("Height of the global translation window")]
        public double GlobalTranslationProviderWindowHeight { get; set; }

        [DefaultValue(900)]
        [Description("Width of the global translation window")]
        public double GlobalTranslationProviderWindowWidth { get; set; }

        /// <summary>
        /// The neutral culture of the UI language, e.g. "de" for de-CH.
        /// </summary>
        public CultureInfo GetCurrentNeutralUiLanguage()
        {
            var culture = new CultureInfo(CurrentUiLanguageId);
            return culture.IsNeutralCulture || culture.Parent == CultureInfo.InvariantCulture ? culture : culture.Parent;
        }
    }

    /// <summary>
    /// Rules for all template editors.
    /// </summary>
    public class SharedTemplateSettings
    {
        /// <summary>
        /// A template is saved only with at least one test case.
        /// </summary>
        public bool IsTestCaseForced { get; set; }
    }
}
