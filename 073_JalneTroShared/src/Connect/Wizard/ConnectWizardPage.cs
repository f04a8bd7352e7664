/*
 * One wizard page for XML, with the owning document function and the page type as attributes and
 * its configuration as a child element.
 */
using System;
using System.Xml.Serialization;

namespace JalneTro.Shared.Connect.Wizard
{
    public class ConnectWizardPage
    {
        [XmlAttribute]
        public string DocumentFunction { get; set; }

        [XmlAttribute]
        public string Type { get; set; }
        
        [XmlElement]
        public string Configuration { get; set; }
    }
}
