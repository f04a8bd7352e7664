/*
 * Holds a qualification id and a default flag, plus plural and gender values read from the
 * IsPlural and Gender elements.
 */
using System;
using System.Xml.Serialization;

namespace JalneTro.Shared.Contact
{
    [Serializable]
    public class Qualification
    {
        public QualifId Id { get; set; }

        [XmlElement("IsPlural")]
        public bool ObsoleteIsPlural { get; set; }

        [XmlElement("Gender")]
        public Gender ObsoleteGender { get; set; }

        public bool IsDefault { get; set; }
    }
}
