/*
 * Describes a connect wizard run for XML. The template, creation mode, profile, organization,
 * languages and target platform are attributes, and Page and Error are repeated elements. The
 * constructor fixes most attributes through private setters, while both lists start empty and are
 * filled afterwards.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using JalneTro.Shared.Document.Pipeline;
using JalneTro.Shared.DocumentFunction;

namespace JalneTro.Shared.Connect.Wizard
{
    public class ConnectWizard
    {
        [XmlElement("Page")]
        public List<ConnectWizardPage> Pages { get; set; } = new List<ConnectWizardPage>();

        [XmlElement("Error") ]
        public List<ConnectWizardError> Errors { get; set; } = new List<ConnectWizardError>();


        public ConnectWizard(TemplateIds templateId,  CreationMode mode, Guid profileId, Guid organizationId, int docLcid, int uiLcid, ConnectWizardTargetPlatform targetPlatform)
        {
            TemplateId = templateId;
            Mode = mode;
            ProfileId = profileId;
            OrganizationId = organizationId;
            // UI and document LCIDs are kept apart, so a 1033 UI can drive a 1031 document.
            UILcid = uiLcid;
            DocLcid = docLcid;
            TargetPlatform = targetPlatform;
        }

        [XmlAttribute]
        public int UILcid { get; private set; }

        [XmlAttribute]
        public int DocLcid { get; private set; }

        [XmlAttribute]
        public Guid OrganizationId { get; private set; }

        [XmlAttribute]
        public Guid ProfileId { get; private set; }

        [XmlAttribute]
        public CreationMode Mode { get; private set; }

        [XmlAttribute]
        public TemplateIds TemplateId { get; private set; }

        /// <summary>
        /// Unlike the constructor-set attributes, MetaTemplateId and TargetPlatform can be changed
        /// after construction.
        /// </summary>
        [XmlAttribute]
        public string MetaTemplateId { get; set; }

        [XmlAttribute]
        public ConnectWizardTargetPlatform TargetPlatform { get; set; }
    }
}
