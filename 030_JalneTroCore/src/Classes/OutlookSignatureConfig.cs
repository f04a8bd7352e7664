using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace JalneTro.Core.Classes
{
    /// <summary>
    /// Represents a lookup file for matching templates with languages and organization units
    /// </summary>
    [XmlRoot(Namespace = "", ElementName = "signatures")]
    public class OutlookSignatureConfiguredSignatures
    {
        /// <summary>
        /// A new instance starts with an empty list, so entries can be added and counted without a
        /// null check.
        /// </summary>
        public OutlookSignatureConfiguredSignatures()
        {
            this.ConfiguredSignatureFiles = new List<OutlookSignatureConfiguredSignaturesFileEntry>();
        }

        /// <summary>
        /// Represents configured signatures and their organization units, languages attached
        /// </summary>
        [XmlElement("file")]
        public List<OutlookSignatureConfiguredSignaturesFileEntry> ConfiguredSignatureFiles { get; set; }
    }


    /// <summary>
    /// One entry per published signature file. IsDefault and IsDefaultReply mark the new-mail and
    /// reply defaults.
    /// </summary>
    [XmlType(AnonymousType = true)]
    public class OutlookSignatureConfiguredSignaturesFileEntry
    {
        /// <summary>
        /// The signature id
        /// </summary>
        [XmlAttribute("id")]
        public Guid Id { get; set; }

        /// <summary>
        /// The signature name
        /// </summary>
        [XmlAttribute("name")]
        public string Name { get; set; }

        /// <summary>
        /// Represent all domains, as a semi-colon separated list
        /// </summary>
        [XmlAttribute("domains")]
        public string Domains { get; set; }

        /// <summary>
        /// Unused
        /// </summary>
        [XmlAttribute("accounts")]
        public string Accounts { get; set; }

        /// <summary>
        /// Identifies a signature as a new-mail
        /// </summary>
        [XmlAttribute("isdefault")]
        public bool IsDefault { get; set; }

        /// <summary>
        /// idenfies a signatures as reply-mail
        /// </summary>
        [XmlAttribute("isdefaultReply")]
        public bool IsDefaultReply { get; set; }


        [XmlAttribute("hasCampaign")]
        public bool HasCampaign { get; set; }

        [XmlAttribute("hasDisclaimer")]
        public bool HasDisclaimer { get; set; }

        /// <summary>
        /// Represents all configured languages as a semi-colon separated list
        /// </summary>
        [XmlAttribute("languages")]
        public string Languages { get; set; }

        /// <summary>
        /// Represent the orginazation units as model class
        /// </summary>
        [XmlArray("OrganizationUnits")]
        [XmlArrayItem("OrganizationUnit")]
        public List<OutlookSignatureConfiguredSignaturesOrganizationUnit> OrganizationUnits { get; set; }

    }

    /// <summary>
    /// Holds only an id, serialised as an attribute of each OrganizationUnit element.
    /// </summary>
    public class OutlookSignatureConfiguredSignaturesOrganizationUnit
    {
        [XmlAttribute("id")]
        public Guid Id { get; set; }
    }
}
