using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Contact;

namespace JalneTro.Shared.Document
{
    /// <summary>
    /// The document part for contacts
    /// </summary>
    [DataContract]
    [XmlRoot(ElementName = "JalneTroContactsPart", Namespace = Namespace)]
    [CustomXmlPartNamespace(Namespace)]
    public class JalneTroContactsPart : ICxmlPart
    {
        /// <summary>
        /// The namespace used in the xml document
        /// </summary>
        [DataMember]
        public new const string Namespace = "http://schema.jalnetro.com/JalneTroContactsPart/1";

        public JalneTroContactsPart()
        {
            // Starts with an empty list so callers can add contacts without a null check.
            this.Contacts = new List<ContactItem>();
            // New parts default to multi-letter recipients.
            this.IsMultiLetter = true;
            // Starts at zero; the shown code does not limit Contacts by this value.
            this.MaxContacts = 0;
        }

        /// <summary>
        /// Gets or sets the contact items.
        /// </summary>
        /// <value>
        /// The contacts.
        /// </value>
        [DataMember]
        public List<ContactItem> Contacts { get; set; }

        /// <summary>
        /// True: Multiletter recipients
        /// </summary>
        [DataMember]
        public bool IsMultiLetter { get; set; }

        /// <summary>
        /// Gets or sets the count of possible Contacts
        /// </summary>
        [DataMember]
        public int MaxContacts { get; set; }

        /// <inheritdoc />
        public string GetNamespace()
        {
            return Namespace;
        }
    }
}
