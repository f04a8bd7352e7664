/*
 * Settings tree read and written by XmlSerializer: a FileIndex root with three optional arrays
 * whose items are named Folder, FileName and Property after each item type's XmlType.
 */
namespace JalneTro.FileIndex.Configuration
{
    using System.ComponentModel;
    using System.Xml.Serialization;

    /// <summary>
    /// Every type here shares this namespace; XmlSerializer rejects a document whose root element
    /// uses another one.
    /// </summary>
    [XmlRoot(ElementName = "FileIndex", Namespace = FileIndexConfigurationXmlNameSpace)]
    public class FileIndexConfiguration
    {
        #region Public Fields

        public const string FileIndexConfigurationXmlNameSpace = @"http://schema.jalnetro.com/JalneTroFileIndexConfiguration/1";

        #endregion

        #region Public Properties

        /// <summary>
        /// Description attributes serve tools such as property grids and are not serialized; an
        /// array absent from the file stays null, not empty.
        /// </summary>
        [XmlArray]
        [Description("Folders that are displayed to add files to")]
        public FolderConfiguration[] Folders { get; set; }

        [XmlArray]
        [Description("The default file names that are displayed in the dropdown menu when adding a new file")]
        public FileNameConfiguration[] DefaultFileNames { get; set; }

        [XmlArray]
        [Description("The properties that can globally be configured")]
        public PropertyConfiguration[] FolderProperties { get; set; }

        #endregion
    }

    [XmlType(TypeName = "FileName", Namespace = FileIndexConfiguration.FileIndexConfigurationXmlNameSpace)]
    public class FileNameConfiguration
    {
        #region Public Properties

        [XmlAttribute]
        public string DisplayText { get; set; }

        #endregion
    }

    [XmlType(TypeName = "Folder", Namespace = FileIndexConfiguration.FileIndexConfigurationXmlNameSpace)]
    public class FolderConfiguration
    {
        #region Public Properties

        [XmlAttribute]
        public string DisplayName { get; set; }

        /// <summary>
        /// XmlSerializer omits the attribute when it equals this default, yet reading a file
        /// without it leaves Description null rather than empty.
        /// </summary>
        [XmlAttribute]
        [DefaultValue("")]
        public string Description { get; set; }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsDescriptionChangeable { get; set; }

        /// <summary>
        /// Attributes left out of the file read back as false.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsDefault { get; set; }

        #endregion
    }

    [XmlType(TypeName = "Property", Namespace = FileIndexConfiguration.FileIndexConfigurationXmlNameSpace)]
    public class PropertyConfiguration
    {
        #region Public Properties

        [XmlAttribute]
        public string DisplayName { get; set; }

        #endregion
    }
}
