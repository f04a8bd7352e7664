/*
 * String constants that name document functions and the commands sent to them, plus two lists that
 * group commands. The values are const, so assemblies compiled against them embed the text; after
 * a value changes, those assemblies must be rebuilt to see it.
 */
using System.Collections.Generic;

namespace JalneTro.Shared.DocumentFunction
{
    public static class DocumentFunctionCommands
    {
        /// <summary>
        /// Some command names differ from their values; for example, GetDefaultDataCommand is
        /// "DefaultData".
        /// </summary>
        public const string InitialDataCommand = "InitialData";
        public const string SilentInitialDataCommand = "SilentInitialData";
        public const string DesignDataCommand = "DesignData";
        public const string GenerateDocumentCommand = "GenerateDocument";
        public const string GetDefaultDataCommand = "DefaultData";
        public const string RefreshDataCommand = "RefreshData";
        public const string ConnectUpdateCommand = "ConnectUpdate";
        public const string DocumentSavedCommand = "DocumentSaved";
        public const string DocumentContextCommand = "DocumentContext";

        /// <summary>
        /// The function name and the command share the value "ProfileData", so a plain string
        /// comparison cannot tell them apart.
        /// </summary>
        public const string ProfileDataFunctionName = "ProfileData";
        public const string ProfileDataCommand = "ProfileData";
        public const string ChangeProfileDataCommand = "ChangeProfileData";
        public const string ChangeSignerCommand = "ChangeSigner";

        public const string RecipientAddressesFunctionName = "RecipientAddresses";
        /// <summary>
        /// These two values end in "Action", unlike the constant names.
        /// </summary>
        public const string NextRecipientAddressCommand = "NextRecipientAddressAction";
        public const string PrevRecipientAddressCommand = "PreviousRecipientAddressAction";
        public const string ChangeRecipientAddressCommand = "ChangeRecipientAddress";

        public const string SaveAsMultiLetterCommand = "SaveAsMultiLetter";

        public const string DocumentParameterFunctionName = "DocumentParameter";
        public const string ChangeDocumentParameterCommand = "ChangeDocumentParameter";

        public const string FormsFunctionName = "Forms";

        /// <summary>
        /// As with ProfileData, the function and the command are both "Print". SendEmail below
        /// follows the same pattern.
        /// </summary>
        public const string PrintFunctionName = "Print";
        public const string PrintCommand = "Print";

        public const string SendEmailFunctionName = "SendEmail";
        public const string SendEmailCommand = "SendEmail";
        public const string ChangeEMailSignature = "ChangeEMailSignature";
        /// <summary>
        /// The value "DefaultEMailSignature" differs from the constant name.
        /// </summary>
        public const string SetDefaultEMailSignature = "DefaultEMailSignature";

        public const string SaveFunctionName = "Save";

        public const string AddressPlusFunctionName = "AddressPlus";

        public const string LabelDataFunctionName = "LabelData";
        public const string EditLabelsCommand = "EditLabels";

        public const string SnippetsResolverFunctionName = "SnippetsResolver";
        public const string UpdateSnippetsCommand = "UpdateSnippets";

        public const string AddressCoverFunctionName = "AddressCover";
        public const string EditAddressCoverCommand = "EditAddressCover";

        public const string ThemeCommand = "Themes";

        public const string RegulationsCommand = "Regulations";

        public const string ToolboxFunctionName = "ToolboxData";

        public const string ExtractorFunctionName = "Extractor";

        public const string QrCodeGeneratorFunctionName = "QrCodeGenerator";

        public const string EditLawConfigurationCommand = "EditLawConfiguration";

        public const string DocumentProtectionFunctionName = "DocumentProtection";
        public const string RetrieveDocumentProtectionSettings = "RetrieveDocumentProtectionSettings";

        /// <summary>
        /// These update commands keep a "Command" suffix in their values, while Cleanup, Finalize
        /// and DeFinalize do not.
        /// </summary>
        public const string DistributeCommand = "DistributeCommand";
        public const string CleanupCommand = "Cleanup";

        public const string FileIndexUpdateCommand = "FileIndexUpdateCommand";
        public const string ARTSUpdateCommand = "ARTSUpdateCommand";
        public const string DynamicsCRMUpdateCommand = "DynamicsCRMUpdateCommand";
        public const string Finalize = "Finalize";
        public const string DeFinalize = "DeFinalize";

        /// <summary>
        /// Lists 22 commands. readonly stops only reassignment of the field; the list's contents
        /// can still be changed at run time.
        /// </summary>
        public static readonly List<string> IgnoredForGenericCommandDelegation =
            new List<string>()
            {
                ChangeRecipientAddressCommand, 
                NextRecipientAddressCommand, 
                PrevRecipientAddressCommand, 
                SaveAsMultiLetterCommand, 
                PrintCommand, 
                SendEmailCommand, 
                ThemeCommand,
                ChangeDocumentParameterCommand,
                ProfileDataCommand,
                ChangeSignerCommand,
                ChangeProfileDataCommand,
                GenerateDocumentCommand,
                EditLabelsCommand,
                EditAddressCoverCommand,
                ChangeEMailSignature,
                SetDefaultEMailSignature,
                EditLawConfigurationCommand,
                RetrieveDocumentProtectionSettings,
                Finalize,
                DeFinalize,
                InitialDataCommand,
                SilentInitialDataCommand,
            };

        /// <summary>
        /// Lists 11 commands, nine of which also appear in the ignored list; DesignData and
        /// DocumentSaved are the two that do not. The field is neither readonly nor const, so any
        /// code can replace or change it.
        /// </summary>
        public static List<string> ScriptingCommands = new List<string>
        {
            InitialDataCommand,
            SilentInitialDataCommand,
            DesignDataCommand,
            ChangeProfileDataCommand,
            ChangeDocumentParameterCommand,
            ThemeCommand,
            GenerateDocumentCommand,
            ChangeRecipientAddressCommand,
            NextRecipientAddressCommand,
            PrevRecipientAddressCommand,
            DocumentSavedCommand
        };
    }
}
