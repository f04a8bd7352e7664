/*
 * A property record keyed by Id, pairing a DisplayName with a Value; each is an XML attribute
 * under XmlSerializer and a data member under DataContractSerializer.
 */
namespace JalneTro.FileIndex.Data
{
    using System;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    [Serializable]
    [DataContract]
    public class PropertyData
    {
        #region Public Properties

        [DataMember]
        [XmlAttribute]
        public Guid Id { get; set; }

        [DataMember]
        [XmlAttribute]
        public string Value { get; set; }

        [DataMember]
        [XmlAttribute]
        public string DisplayName { get; set; }

        #endregion
    }
}
