/*
 * Wraps a raw XML element as a document part with a fixed XML namespace, so that a stored provider
 * response can be serialized into the document.
 */
using System.Runtime.Serialization;
using System.Xml.Linq;
using System.Xml.Serialization;
using JalneTro.Shared.Document;

namespace AddressProvider.CreativAddressProvider
{
    [XmlRoot(
        Namespace = "http://service.example/creativDataWebService/",
        ElementName = "CreativAddressPart")]
    [DataContract]
    public class CreativAddressPart : JalneTro.Shared.Document.ICxmlPart
    {
        [DataMember]
        public const string Namespace = "http://service.example/creativDataWebService/";

        /// <summary>
        /// Returns the same namespace as the XmlRoot attribute; the storage class passes it to the
        /// update callback as the part key.
        /// </summary>
        public string GetNamespace()
        {
            return Namespace;
        }
      
        [DataMember]
        public XElement Content { get; set; }
    }
}
