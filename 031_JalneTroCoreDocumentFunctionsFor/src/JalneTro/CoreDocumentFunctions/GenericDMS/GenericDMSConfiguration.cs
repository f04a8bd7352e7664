/*
 * Defines the XML shape of the module configuration: a root Configuration element holding any
 * number of SaveLocation elements, each with a DisplayName attribute and optional child elements
 * for path, file name, icon and description.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace JalneTro.CoreDocumentFunctions.GenericDMS
{
    [XmlRoot]
    [Serializable]
    public class Configuration
    {
        /// <summary>
        /// Items appear directly under the root as repeated SaveLocation elements, with no wrapper.
        /// The empty list lets a new Configuration serialize with no locations.
        /// </summary>
        [XmlElement("SaveLocation")]
        public List<SaveLocation> SaveLocations { get; set; } = new List<SaveLocation>();
    }

    [Serializable()]
    public class SaveLocation
    {
        [XmlAttribute]
        public string DisplayName { get; set; }
        [XmlElement]
        public string Path { get; set; }
        /// <summary>
        /// XmlSerializer calls ShouldSerialize methods by name; returning false for a null or empty
        /// value leaves that element out of the XML.
        /// </summary>
        public bool ShouldSerializePath()
        {
            return !string.IsNullOrEmpty(Path);
        }
        [XmlElement]
        public string PathElement { get; set; }
        public bool ShouldSerializePathElement()
        {
            return !string.IsNullOrEmpty(PathElement);
        }
        [XmlElement]
        public string FileName { get; set; }
        public bool ShouldSerializeFileName()
        {
            return !string.IsNullOrEmpty(FileName);
        }
        [XmlElement]
        public string FileNameElement { get; set; }
        public bool ShouldSerializeFileNameElement()
        {
            return !string.IsNullOrEmpty(FileNameElement);
        }
        [XmlElement]
        public string Icon { get; set; }
        [XmlElement]
        public string Description { get; set; }
    }
}
