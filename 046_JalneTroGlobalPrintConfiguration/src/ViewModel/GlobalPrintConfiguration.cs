/*
 * The XML root of the saved settings, written as a Configuration element with a repeated Printer
 * element. PapersItemSource is not saved.
 */
namespace JalneTro.GlobalPrintConfigurationProvider.ViewModel
{
    using System;
    using System.Collections.ObjectModel;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("Configuration")]
    public class GlobalPrintConfiguration
    {
        public ObservableCollection<Paper> Papers { get; set; }

        [XmlIgnore]
        public ObservableCollection<Paper> PapersItemSource { get; set; }

        [XmlElement("Printer")]
        public ObservableCollection<Printer> Printers { get; set; }
    }
}
