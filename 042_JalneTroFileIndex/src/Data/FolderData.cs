/*
 * A folder record carrying the same display fields as the configured folder plus an Id; with no
 * DefaultValue attributes here, XmlSerializer writes both booleans even when false.
 */
namespace JalneTro.FileIndex.Data
{
    using System;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    [Serializable]
    [DataContract]
    public class FolderData
    {
        #region Public Properties

        [DataMember]
        [XmlAttribute]
        public Guid Id { get; set; }

        [DataMember]
        [XmlAttribute]
        public string Description { get; set; }

        [DataMember]
        [XmlAttribute]
        public string DisplayName { get; set; }

        [DataMember]
        [XmlAttribute]
        public bool IsDefault { get; set; }

        [DataMember]
        [XmlAttribute]
        public bool IsDescriptionChangeable { get; set; }

        #endregion
    }
}
