/*
 * Defines a custom XML part holding a list of sub-document section entries, each with an id, a
 * name, a section type and a visibility flag. GetNamespace returns the same constant that the
 * XmlRoot and CustomXmlPartNamespace attributes use, so the part is identified by one namespace
 * string.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;

namespace JalneTro.Shared.Document
{
    [DataContract]
    [XmlRoot(ElementName = "JalneTroDocumentSubDocumentPart", Namespace = Namespace)]
    [CustomXmlPartNamespace(Namespace)]
    public class JalneTroDocumentSubDocumentPart : ICxmlPart
    {
        /// <summary>
        /// The namespace used in the xml document
        /// </summary>
        [DataMember]
        public new const string Namespace = "http://schema.jalnetro.com/JalneTroDocumentSubDocumentPart/1";

        public JalneTroDocumentSubDocumentPart()
        {
            // Starts with an empty list so callers can add sections without a null check, though
            // the setter still accepts null.
            Sections = new List<SubDocumentSection>();
        }

        [DataMember]
        public List<SubDocumentSection>? Sections { get; set; }

        /// <inheritdoc />
        public string GetNamespace()
        {
            return Namespace;
        }
    }

    /// <summary>
    /// Plain entry stored in Sections.
    /// </summary>
    public class SubDocumentSection
    {
        public Guid Id { get; set; }

        public string? Name { get; set; }

        public SubDocumentSectionType SectionType { get; set; }

        public bool IsVisible { get; set; }
    }
}
