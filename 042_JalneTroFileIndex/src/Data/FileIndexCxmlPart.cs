/*
 * A document part gathering folder, file, property and default-name lists under one namespace,
 * which GetNamespace reports and which both serializers use for this root type.
 */
namespace JalneTro.FileIndex.Data
{
    using JalneTro.Shared.Document;

    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    [Serializable]
    [DataContract(Namespace = Namespace)]
    [XmlRoot(Namespace = Namespace)]
    public class FileIndexCxmlPart : ICxmlPart
    {
        #region Constructors

        /// <summary>
        /// Lists start empty so callers can add without null checks; DataContractSerializer skips
        /// constructors, so lists missing from its input stay null.
        /// </summary>
        public FileIndexCxmlPart()
        {
            FolderData = new List<FolderData>();
            FileData = new List<FileData>();
            PropertyData = new List<PropertyData>();
            DefaultFileNames = new List<string>();
        }

        #endregion

        #region Public Fields

        [DataMember]
        public const string Namespace = @"http://schema.jalnetro.com/JalneTroDocumentPart/FileIndex";

        #endregion

        #region ICxmlPart Implementation

        public string GetNamespace()
        {
            return Namespace;
        }

        #endregion

        #region Public Properties

        [DataMember]
        [XmlArray]
        public List<FolderData> FolderData { get; set; }

        [DataMember]
        [XmlArray]
        public List<FileData> FileData { get; set; }

        [DataMember]
        [XmlArray]
        public List<PropertyData> PropertyData { get; set; }

        /// <summary>
        /// Holds bare strings, unlike the configuration's FileName entries, which carry a
        /// DisplayText attribute.
        /// </summary>
        [DataMember]
        [XmlArray]
        public List<string> DefaultFileNames { get; set; }

        #endregion
    }
}
