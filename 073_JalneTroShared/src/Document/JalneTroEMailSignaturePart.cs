/*
 * Carries the settings of an email signature template as a plain data contract, serialized under a
 * fixed XML root name and namespace; it has no behaviour of its own.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace JalneTro.Shared.Document
{
    [DataContract]
    [XmlRoot(Namespace = Namespace, ElementName = "JalneTroEmailSignaturePart")]
    public class JalneTroEmailSignaturePart
    {
        [DataMember] public const string Namespace = "http://schema.jalnetro.com/JalneTroEMailSignaturePart/1";

        [DataMember] public Guid TemplateId { get; set; }

        [DataMember] public string SignatureName { get; set; }

        [DataMember] public string Domains { get; set; }

        [DataMember] public Guid OrganizationId { get; set; }
    }
}
