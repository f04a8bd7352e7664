/*
 * Converts recipients between Outlook and the JalneTroContactsPart contact model. TransfromTo
 * turns each recipient with a non-blank SMTP address into a private contact, with the display name
 * as LastName, the address as a direct e-mail entry, and the recipient type mapped to the
 * addressing type. TransfromFrom goes the other way. It formats each contact as an address string
 * and collects the strings into semicolon-separated To, Cc and Bcc lines.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Document;

namespace JalneTro.AddIn.Outlook.Class
{
    public class JalneTroContactsPartHelper
    {
        /// <summary>
        /// Holds the lines produced by TransfromFrom; each is empty when no contact of that kind
        /// exists, and all stay null when the part itself is null.
        /// </summary>
        public class MailItemRecipientsContainer
        {
            public string To { get; set; }
            public string Bcc { get; set; }
            public string Cc { get; set; }
        }

        internal struct RecipientContact
        {
            public string Name { get; set; }
            public string Email { get; set; }
            public OlMailRecipientType RecipientType { get; set; }
        }

        public static ContactItem CreateJalneTroContactItem(string email, string name, OlMailRecipientType type)
        {
            var contact = new ContactItem
            {
                ContactViewOptions = new ContactViewOptions {AddressType = AddressTypeEnum.Private},
                Person = new Person
                {
                    LastName = name,
                    Communication = new List<PersonCommunication>()
                }
            };
            var communication = new PersonCommunication
            {
                Type = PersonCommunicationTypeEnum.Email_direct,
                Value = email
            };

            contact.Person.Communication.Add(communication);

            // Recipient types other than To, CC and BCC leave AddressingType at its default value.
            switch (type)
            {
                case OlMailRecipientType.olTo:
                    contact.ContactViewOptions.AddressingType = AddressingTypeEnum.An;
                    break;
                case OlMailRecipientType.olCC:
                    contact.ContactViewOptions.AddressingType = AddressingTypeEnum.Cc;
                    break;
                case OlMailRecipientType.olBCC:
                    contact.ContactViewOptions.AddressingType = AddressingTypeEnum.Bcc;
                    break;
            }

            return contact;
        }

        /// <summary>
        /// GetSmtpAddress returns null for unresolved recipients or failed reads, so such
        /// recipients are not transferred.
        /// </summary>
        public static JalneTroContactsPart TransfromTo(IList<Recipient> recipients)
        {
            var result = new JalneTroContactsPart();

            foreach (var recipient in recipients)
            {
                var name = recipient.Name;
                var email = recipient.GetSmtpAddress();
                var type = (OlMailRecipientType)recipient.Type;
                if (!string.IsNullOrWhiteSpace(email))
                {
                    result.Contacts.Add(CreateJalneTroContactItem(email, name, type));
                }
            }
            return result;
        }

        public static MailItemRecipientsContainer TransfromFrom(JalneTroContactsPart contactPart)
        {
            var result = new MailItemRecipientsContainer();
            
            if (contactPart == null)
            {
                Trace.TraceInformation("Transfrom - ContactDocPart is null.");
                return result;
            }

            var to = string.Empty;
            var cc = string.Empty;
            var bcc = string.Empty;

            foreach (var contact in contactPart.Contacts)
            {
                string recipient = string.Empty;
                // Private contacts use their direct e-mail entry; any other address type is
                // formatted from the company name and company communication entries.
                if (contact.ContactViewOptions.AddressType == AddressTypeEnum.Private)
                {
                    var comm = contact.Person.Communication.FirstOrDefault(t => t.Type == PersonCommunicationTypeEnum.Email_direct);
                    if (comm != null && !string.IsNullOrWhiteSpace(comm.Value))
                    {
                        // When LastName equals the address, the bare address is used instead of
                        // the name-and-address form.
                        if (contact.Person.LastName == comm.Value)
                        {
                            recipient = comm.Value;
                        }
                        else
                        {
                            // The greedy pattern removes everything from the first '(' to the last
                            // ')' in LastName, then FirstName is appended; e.g. LastName
                            // 'Doe(Sales)' and FirstName 'Jane' give 'Doe Jane <addr>'.
                            recipient = (Regex.Replace(contact.Person.LastName ?? string.Empty, "\\(.*\\)", string.Empty) + " " + contact.Person.FirstName).Trim() + " <" + comm.Value + ">";
                        }
                    }
                }
                else
                {
                    var comm = contact.Company.Communication.FirstOrDefault(t => t.Type == CompanyCommunicationTypeEnum.Email_direct);
                    if (comm != null && !string.IsNullOrWhiteSpace(comm.Value))
                    {
                        // Company name lines are joined with spaces, e.g. lines 'Acme' and 'Ltd'
                        // give 'Acme Ltd <addr>'.
                        recipient = string.Join(" ", contact.Company.CompanyName.Lines).Trim() + " <" + comm.Value + ">";
                    }
                    else
                    {
                        // A company without an e-mail entry falls back to its Email_central communication
                        // value.
                        comm = contact.Company.Communication.FirstOrDefault(t => t.Type == CompanyCommunicationTypeEnum.Email_central);
                        if (comm != null && !string.IsNullOrWhiteSpace(comm.Value))
                        {
                            recipient = string.Join(" ", contact.Company.CompanyName.Lines).Trim() + " <" + comm.Value + ">";
                        }
                    }
                }

                // Contacts with any other addressing type appear in none of the three lines.
                switch (contact.ContactViewOptions.AddressingType)
                {
                    case AddressingTypeEnum.An:
                        to += recipient + ";";
                        break;
                    case AddressingTypeEnum.Cc:
                        cc += recipient + ";";
                        break;
                    case AddressingTypeEnum.Bcc:
                        bcc += recipient + ";";
                        break;
                }
            }

            // Only the trailing separator is removed; e.g. 'a;b;' becomes 'a;b'.
            result.To = to.TrimEnd(';');
            result.Cc = cc.TrimEnd(';');
            result.Bcc = bcc.TrimEnd(';');

            return result;
        }
    }
}
