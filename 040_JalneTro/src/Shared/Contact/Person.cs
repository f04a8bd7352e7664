/*
 * Models a person contact: names, title, birthday, profession, position, salutation texts,
 * address, communications and picture bytes. Each PersonCommunication is written as a
 * Communication element, and GetPreferredEmail uses its Type and Prefered attributes to choose
 * among direct emails.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JalneTro.Shared.Contact
{
    [Serializable]
    public class PersonCommunication
    {
        [XmlAttribute]
        public PersonCommunicationTypeEnum Type { get; set; }

        [XmlAttribute]
        public bool Prefered { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    [Serializable]
    public class Person
    {
        /// <summary>
        /// Address and Communication start non-null, which the ContactItem country constructor and
        /// the email lookup depend on.
        /// </summary>
        public Person()
        {
            Address = new Address();
            Communication = new List<PersonCommunication>();
        }

        public string Title { get; set; }

        public string LastName { get; set; }

        public string FirstName { get; set; }

        public string SecondName { get; set; }

        public string NickName { get; set; }

        public string Initials { get; set; }

        public DateTime? Birthday { get; set; }

        public string Profession { get; set; }

        public string Position { get; set; }

        public string SalutationShort { get; set; }

        public string Salutation { get; set; }

        public string Greeting { get; set; }

        public Address Address { get; set; }

        [XmlElement(ElementName = "Communication")]
        public List<PersonCommunication> Communication { get; set; }

        public byte[] Picture { get; set; }
    }
}
