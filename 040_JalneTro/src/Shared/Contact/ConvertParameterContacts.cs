/*
 * Carries contacts plus shared view options for a conversion, with the contacts written as
 * repeated ContactItem elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JalneTro.Shared.Contact
{
    public class ConvertParameterContacts
    {
        public GlobalViewOptions GlobalViewOptions { get; set; }

        [XmlElement("ContactItem")]
        public List<ContactItem> ContactItems = new List<ContactItem>();
    }
}
