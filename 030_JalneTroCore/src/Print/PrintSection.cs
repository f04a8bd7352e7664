/*
 * Per-section print settings: paper names and format, orientation, trays and margins.
 * SelectedPaper and SelectedPaperFirstPage are configuration elements that
 * PrinterDevice.IsAbleToPrint reads when it chooses trays. They are excluded from data contract
 * serialization.
 */
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace JalneTro.Core.Print
{
    public class PrintSection
    {
        [DataMember]
        public string SectionName { get; set; }

        [DataMember]
        public string PaperName { get; set; }

        [DataMember]
        public string PaperFirstPageName { get; set; }

        [DataMember]
        public string PaperFormat { get; set; }

        [DataMember]
        public string Orientation { get; set; }

        [DataMember]
        public int Tray { get; set; }

        [DataMember]
        public int TopMargin { get; set; }

        [DataMember]
        public int LeftMargin { get; set; }

        [DataMember]
        public int FirstTray { get; set; }

        /// <summary>
        /// When this is left null, the tray search for the section skips the exact-paper match and
        /// goes straight to the fallback trays.
        /// </summary>
        [IgnoreDataMember]
        public XElement SelectedPaper { get; set; }

        [IgnoreDataMember]
        public XElement SelectedPaperFirstPage { get; set; }
    }
}
