/*
 * XML-serializable settings for Outlook message templates, stored under the root element
 * OutlookMessageTemplate, holding a single flag that turns the signature off.
 */
using System;
using System.Xml.Serialization;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;

namespace JalneTro.DocumentEngine.Documents.MetaTemplateConfiguration
{
    [Serializable]
    [XmlRoot(ElementName = "OutlookMessageTemplate")]
    public class OutlookMessageTemplateConfiguration : IMetaTemplateConfiguration
    {
        public bool DisableSignature { get; set; }
    }
}
