/*
 * Key/value pair written as an XML element, with the key as an attribute and the value as the
 * element text.
 */
using System.Xml.Serialization;

namespace JalneTro.Shared.Connect
{
    public class SettingValue
    {
        [XmlAttribute(AttributeName = "key" )]
        public string Key { get; set; }

        [XmlText]
        public string Value { get; set; }
    }
}
