/*
 * Wraps a list of Snippet entries as a custom XML part. Its namespace is given once as a constant,
 * used by the attribute and returned by GetNamespace, so the two always agree.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;

namespace JalneTro.Shared.Document
{
    [DataContract]
    [XmlRoot(Namespace = Namespace, ElementName = "JalneTroSnippetsPart")]
    [CustomXmlPartNamespace(Namespace)]
    public class JalneTroSnippetsPart : ICxmlPart
    {
        [DataMember]
        public const string Namespace = "http://schema.jalnetro.com/JalneTroSnippetsPart/1";

        [DataMember]
        public List<Snippet> Snippets { get; set; }

        public JalneTroSnippetsPart()
        {
            // Starts non-null so callers can add snippets without a null check.
            Snippets = new List<Snippet>();
        }

        public string GetNamespace()
        {
            return Namespace;
        }
    }
}
