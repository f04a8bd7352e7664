/*
 * A file entry that both DataContractSerializer and XmlSerializer can store, with Id and Name as
 * XML attributes and SelectedFolders as a wrapped list of boolean elements.
 */
namespace JalneTro.FileIndex.Data
{
    using System;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    [Serializable]
    [DataContract]
    public class FileData
    {
        #region Public Properties

        [DataMember]
        [XmlAttribute]
        public Guid Id { get; set; }

        [DataMember]
        [XmlAttribute]
        public string Name { get; set; }

        [DataMember]
        [XmlArray]
        public bool[] SelectedFolders { get; set; }

        #endregion
    }
}
