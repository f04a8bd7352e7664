/*
 * Bundles a Forms configuration with the JavaScript generated for it, both as XML elements.
 */
using System;
using System.Xml.Serialization;

namespace JalneTro.Server.CoreDocumentFunctions.Forms.Configuration
{
    [Serializable]
    public class FormsWizardPage
    {
        [XmlElement]
        public FormsConfiguration Configuration { get; set; }

        [XmlElement]
        public string RuntimeJS { get; set; }
    }
}
