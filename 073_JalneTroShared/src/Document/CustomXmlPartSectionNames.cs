namespace JalneTro.Shared.Document
{
    /// <summary>
    /// Contains the names of the sections manged by SectionProvider implementations
    /// </summary>
    public class CustomXmlPartSectionNames
    {
        /// <summary>
        /// Section name <see cref="CustomContentSection"/> for contacts.
        /// </summary>
        public const string ContactSectionName = "Contact";

        /// <summary>
        /// Section name <see cref="CustomContentSection"/> for the user profile.
        /// </summary>
        public const string ProfileSectionName = "Profile";

        /// <summary>
        /// Section name <see cref="CustomContentSection"/> for the default user profile.
        /// </summary>
        public const string DefaultProfileSectionName = "DefaultProfile";

        /// <summary>
        /// Section name <see cref="CustomContentSection"/> for the signer.
        /// </summary>
        public const string SignerSectionName = "Signer_{0}";

        /// <summary>
        /// Section name <see cref="CustomContentSection"/> for the author profile.
        /// </summary>
        public const string AuthorSectionName = "Author";

        /// <summary>
        /// Section name <see cref="CustomContentSection"/> for the forms.
        /// </summary>
        public const string FormsSectionName = "Forms";

        /// <summary>
        /// Section name <see cref="CustomContentSection"/> for the parameter.
        /// </summary>
        public const string ParameterSectionName = "Parameter";

        /// <summary>
        /// Section name <see cref="CustomContentSection"/> for the toolbox.
        /// </summary>
        public const string ToolboxSectionName = "Toolbox";

        /// <summary>
        /// Section name <see cref="CustomContentSection"/> for the scripting.
        /// </summary>
        public const string ScriptingSectionName = "Scripting";

        /// <summary>
        /// Section name <see cref="CustomContentSection"/> for the labels.
        /// </summary>
        public const string LabelsSectionName = "Labels";

        /// <summary>
        /// Section name <see cref="CustomContentSection"/> for the covers.
        /// </summary>
        public const string CoversSectionName = "Covers";

        /// <summary>
        /// Section name <see cref="CustomContentSection"/> for the klib keys.
        /// </summary>
        public const string KlibSectionName = "KLIB";

        /// <summary>
        /// Section name <see cref="CustomContentSection"/> for the generic interface descriptions
        /// </summary>
        public const string InterfaceDescriptionsSectionName = "Interfaces";

        /// <summary>
        /// Section name <see cref="CustomContentSection" /> for the QRCode generation extension-
        /// </summary>
        public const string QrCodeSectionName = "QrCodeGenerator";

        /// <summary>
        /// Section name <see cref="CustomContentSection" /> for the file index data
        /// </summary>
        public const string FileIndexDataSectionName = "FileIndexData";

        /// <summary>
        /// Section to store data if the profile has been overwritten
        /// </summary>
        public const string ProfileOverwrittenData = "ProfileOverwrittinData";
    }
}
