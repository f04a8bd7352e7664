/*
 * A configured printer: DeviceId and Priority are XML attributes and each tray is a repeated Tray
 * element.
 */
namespace JalneTro.GlobalPrintConfigurationProvider.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    [Serializable]
    public class Printer
    {
        [XmlAttribute]
        public string DeviceId { get; set; }

        [XmlAttribute]
        public int Priority { get; set; }

        [XmlElement("Tray")]
        public List<PrinterTray> Trays { get; set; }

        /// <summary>
        /// The argument is trimmed and both sides are lower-cased, so " HP1 " matches "hp1". The
        /// stored DeviceId is not trimmed, and either side being null gives false.
        /// </summary>
        public bool IsEqual(string deviceId)
        {
            return deviceId != null && this.DeviceId != null && deviceId.Trim().ToLower().Equals(this.DeviceId.ToLower());
        }

        public Printer()
        {
        }
    }
}
