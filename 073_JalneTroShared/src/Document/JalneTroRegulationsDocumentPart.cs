using System.Runtime.Serialization;
using System.Xml.Serialization;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;

namespace JalneTro.Shared.Document
{
    /// <summary>
    /// The document part for regulations
    /// </summary>
    [DataContract]
    [XmlRoot(ElementName = "JalneTroRegulationsDocumentPart", Namespace = Namespace)]
    [CustomXmlPartNamespace(Namespace)]
    public class JalneTroRegulationsDocumentPart : ICxmlPart
    {
        /// <summary>
        /// The namespace used in the xml document
        /// </summary>
        [DataMember]
        public new const string Namespace = "http://schema.jalnetro.com/JalneTroRegulationsDefinitionPart/1";

        /// <inheritdoc />
        public string GetNamespace()
        {
            // Returns the constant, so every instance reports the same namespace that the
            // CustomXmlPartNamespace attribute declares.
            return Namespace;
        }

        /// <summary>
        /// Defaults used when a part is created in code. A value missing from the serialized XML
        /// may keep them, depending on the serializer used.
        /// </summary>
        private int marginPosition = 3;
        private int marginWidth = 50;
        /// <summary>
        /// Both envelope flags start true, so a new part puts the first and last sections on the
        /// envelope until they are set otherwise.
        /// </summary>
        private bool firstSectionOnEnvelope = true;
        private bool lastSectionOnEnvelope = true;
        /// <summary>
        /// The three margins have no initializer and so start at zero.
        /// </summary>
        private int leftHorizontalMargin;
        private int rightHorizontalMargin;
        private int verticalMargin;

        /// <summary>
        /// True -> the section is on the front of the envelope
        /// </summary>
        [DataMember]
        public bool FirstSectionOnEnvelope
        {
            get => this.firstSectionOnEnvelope;
            set => this.firstSectionOnEnvelope = value;
        }

        /// <summary>
        /// True -> the section is on the back of the envelope
        /// </summary>
        [DataMember]
        public bool LastSectionOnEnvelope
        {
            get => this.lastSectionOnEnvelope;
            set => this.lastSectionOnEnvelope = value;
        }

        /// <summary>
        /// The left margin
        /// </summary>
        [DataMember]
        public int LeftHorizontalMargin
        {
            get => this.leftHorizontalMargin;
            set => this.leftHorizontalMargin = value;
        }

        /// <summary>
        /// The right margin
        /// </summary>
        [DataMember]
        public int RightHorizontalMargin
        {
            get => this.rightHorizontalMargin;
            set => this.rightHorizontalMargin = value;
        }

        /// <summary>
        /// The vertical margin
        /// </summary>
        [DataMember]
        public int VerticalMargin
        {
            get => this.verticalMargin;
            set => this.verticalMargin = value;
        }

        /// <summary>
        /// The marginPosition
        /// </summary>
        [DataMember]
        public int MarginPosition
        {
            get => this.marginPosition;
            set => this.marginPosition = value;
        }

        /// <summary>
        /// The marginWidth
        /// </summary>
        [DataMember]
        public int MarginWidth
        {
            get => this.marginWidth;
            set => this.marginWidth = value;
        }
    }
}
