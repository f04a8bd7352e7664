/*
 * Holds options shared by all contacts in a conversion: an output filter, a merge flag,
 * language-tagged salutation and greeting texts, and a locality XML document.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace JalneTro.Shared.Contact
{
    public class ValueList
    {
        /// <summary>
        /// All three lists start empty so entries can be added directly.
        /// </summary>
        public ValueList()
        {
            SalutationShort = new List<Value>();
            Salutation = new List<Value>();
            Greeting = new List<Value>();
        }

        public List<Value> SalutationShort { get; set; }
        public List<Value> Salutation { get; set; }
        public List<Value> Greeting { get; set; }
    }

    public class Value
    {
        /// <summary>
        /// An integer code that tags which language each text entry belongs to.
        /// </summary>
        [XmlAttribute]
        public int Language { get; set; }

        [XmlText]
        public string Content { get; set; }
    }

    public class GlobalViewOptions
    {
        [XmlAttribute]
        public OutputTypeEnum OutputFilter { get; set; }
        [XmlAttribute]
        public bool MergeAddressList { get; set; }
        public ValueList ValueList { get; set; }
        public XmlDocument Locality { get; set; }
    }
}
