/*
 * A printer tray: Id, Name, Invalid, the paper and both margins are stored as XML attributes.
 * Valid is an unsaved inverse of Invalid, convenient for binding. The paper Guid is saved through
 * PaperXml, which writes no paper as an empty string and reads blank or bad text back as
 * Guid.Empty. Margins stay strings in the invariant culture, as SelectPrinter writes them.
 */
namespace JalneTro.GlobalPrintConfigurationProvider.ViewModel
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("Tray")]
    public class PrinterTray
    {
        [XmlAttribute]
        public int Id { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public bool Invalid { get; set; }

        [XmlIgnore]
        public bool Valid
        {
            get { return !this.Invalid; }

            set { this.Invalid = !value; }
        }

        [XmlIgnore]
        public Guid Paper
        {
            get
            {
                return this.paper;
            }

            set
            {
                this.paper = value;
            }
        }

        [XmlAttribute("Paper")]
        public string PaperXml
        {
            get
            {
                // Guid.Empty is written as an empty attribute value, which the setter below reads
                // back as Guid.Empty.
                if (this.Paper == Guid.Empty)
                {
                    return string.Empty;
                }

                return this.Paper.ToString();
            }

            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    this.Paper = Guid.Empty;
                    return;
                }

                try
                {
                    this.Paper = Guid.Parse(value);
                }
                catch (Exception)
                {
                    this.Paper = Guid.Empty;
                }
            }
        }

        [XmlAttribute]
        public string TopMargin { get; set; }

        [XmlAttribute]
        public string LeftMargin { get; set; }

        /// <summary>
        /// Starts as Guid.Empty, so a tray with no Paper attribute has no paper.
        /// </summary>
        private Guid paper = Guid.Empty;
    }
}
