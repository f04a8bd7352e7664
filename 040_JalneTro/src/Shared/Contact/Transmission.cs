/*
 * Describes how a document is sent: its language, the distribution type and its address text, and
 * a preselection flag.
 */
using System;
using System.Xml.Serialization;

namespace JalneTro.Shared.Contact
{
    [Serializable]
    public class Transmission
    {
        public string DocumentLanguage { get; set; }

        [XmlAttribute(AttributeName = "Text")]
        public string TypeOfDistributionAddressText { get; set; }

        public string TypeOfDistribution { get; set; }

        public bool IsPreselected { get; set; }

        /// <summary>
        /// Derived from TypeOfDistribution, so it is left out of serialization; it is true only for
        /// the exact string DefaultText.
        /// </summary>
        [XmlIgnore]
        public bool IsDefault
        {
            get { return TypeOfDistribution == "DefaultText"; }
        }

        /// <summary>
        /// Copies only the type and the address text; DocumentLanguage and IsPreselected go back to
        /// their defaults.
        /// </summary>
        public Transmission CreateNewWithSameTypeAndAddressText()
        {
            return new Transmission
            {
                TypeOfDistribution = TypeOfDistribution,
                TypeOfDistributionAddressText = TypeOfDistributionAddressText
            };
        }
    }
}
