/*
 * Describes the file attached to an evidence item: its location as a Uri, a display name and
 * publish settings, shaped for XML serialization.
 */
using System;
using System.Xml.Serialization;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Data
{
    [Serializable]
    public class EvidenceFile
    {
        public EvidenceFile()
        {
            InheritsSettingsOfType = true;
            PublishOption = PublishOption.ExportAndStamp;
        }

        private Uri source;
        [XmlIgnore]
        public Uri Source
        {
            get
            {
                return source;
            }
            set
            {
                source = value;
            }
        }

        /// <summary>
        /// XmlSerializer writes the Uri through this string attribute; null maps to null both ways,
        /// and a string that is not an absolute URI makes new Uri throw UriFormatException on read.
        /// </summary>
        [XmlAttribute(AttributeName="Source")]
        public String SerializableSource
        {
            get
            {
                return source == null ? null : source.ToString();
            }
            set
            {
                source = value == null ? null : new Uri(value);
            }
        }

        private String displayName = "";
        public String DisplayName
        {
            get
            {
                return displayName;
            }
            set
            {
                displayName = value;
            }
        }

        public Boolean InheritsSettingsOfType { get; set; }

        public PublishOption PublishOption { get; set; }
    }
}
