/*
 * Models a company contact: a multi-line name, supplement, department, address, communication
 * entries and picture bytes. Each CompanyCommunication is written as a Communication element with
 * Type and Prefered attributes, which GetPreferredEmail reads to choose an email.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JalneTro.Shared.Contact
{
    [Serializable]
    public class CompanyCommunication
    {
        [XmlAttribute]
        public CompanyCommunicationTypeEnum Type { get; set; }

        [XmlAttribute]
        public bool Prefered { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    [Serializable]
    public class Company
    {
        /// <summary>
        /// The name, address and communication list start non-null so their nested fields can be
        /// set right away.
        /// </summary>
        public Company()
        {
            CompanyName = new MultiLineText();
            Address = new Address();
            Communication = new List<CompanyCommunication>();
        }

        public MultiLineText CompanyName { get; set; }

        public string Supplement { get; set; }

        public string Department { get; set; }

        public Address Address { get; set; }

        [XmlElement(ElementName = "Communication")]
        public List<CompanyCommunication> Communication { get; set; }

        public byte[] Picture { get; set; }
    }
}
