/*
 * Wraps contacts for XML, writing each as a repeated ContactItem element without an outer list
 * element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JalneTro.Shared.Contact
{
    public class ContactList
    {
        [XmlElement("ContactItem")]
        public List<ContactItem> ContactItems = new List<ContactItem>();
    }
}
