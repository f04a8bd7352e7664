/*
 * Holds a payload as a Base64 string plus a version, shaped for XML serialization as a custom XML
 * part in one fixed namespace. BinaryData and SerializableVersion are views that convert on every
 * access. Only Data and SerializableVersion are serialized, while the byte array and the Version
 * object behind them are marked XmlIgnore.
 */
using System;
using System.Xml.Serialization;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;

namespace JalneTro.Shared.Document
{
    [Serializable]
    [XmlRoot(Namespace = CustomXMLPartNamespace)]
    [CustomXmlPartNamespace(CustomXMLPartNamespace)]
    public class DataContainer : ICxmlPart
    {
        public const string CustomXMLPartNamespace = "http://schema.jalnetro.com/JalneTroDocumentPart/OfferOfEvidence";

        private string data;

        public DataContainer()
        {
        }

        public string Data
        {
            get => this.data;
            set => this.data = value;
        }

        [XmlIgnore]
        public byte[] BinaryData
        {
            get => Convert.FromBase64String(this.data);
            set => this.data = Convert.ToBase64String(value);
        }

        [XmlIgnore]
        public Version DataVersion { get; set; }

        public string SerializableVersion
        {
            get => DataVersion.ToString();
            set => DataVersion = Version.Parse(value);
        }

        /// <summary>
        /// Parsed anew on every read, so each access returns a separate Version instance.
        /// </summary>
        public static Version CurrentDataVersion => Version.Parse("1.2.0.1");

        public string GetNamespace()
        {
            return CustomXMLPartNamespace;
        }
    }
}
