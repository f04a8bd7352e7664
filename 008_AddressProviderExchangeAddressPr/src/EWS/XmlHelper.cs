/*
 * Converts a Contact into an XDocument rooted at ContactItem by reading its properties through
 * reflection. ToXml walks the public getters of Contact in name order, skips a fixed exclusion
 * list and writes one element per remaining property. Properties holding collections or composite
 * values are expanded by the Read helpers into extra sibling elements. These come before the
 * property's own element, which then holds a placeholder text. Each helper writes a fixed set of
 * element names, with empty elements for missing entries, so every contact gets the same shape.
 * ResolveToSmtpAddress separately asks the server to resolve a name to a mailbox address.
 */
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace AddressProvider.ExchangeAddressProvider.EWS
{
    internal static class XmlHelper
    {
        /// <summary>
        /// Extension on Contact, also called in static form by FindContacts. Traced for
        /// EmailAddresses: EmailAddress1 to EmailAddress3 are written first, then
        /// &lt;EmailAddresses&gt;EmailAddress1, EmailAddress2,
        /// EmailAddress3&lt;/EmailAddresses&gt;; a plain property such as DisplayName gives
        /// &lt;DisplayName&gt;text&lt;/DisplayName&gt;.
        /// </summary>
        public static XDocument ToXml(this Contact item, ExchangeService service)
        {
            var xDoc = new XDocument();
            var contactItem = new XElement("ContactItem");
            xDoc.Add(contactItem);

            // Public methods starting with 'get_' are the property getters, including inherited
            // ones; the IsValueType/IsClass test drops getters that return an interface type.
            // Sorting by name fixes the element order for every contact.
            var methods = typeof(Contact).GetMethods()
                                .Where(t =>
                                {
                                    if (t.IsPublic)
                                    {
                                        if (t.ReturnType.IsValueType || t.ReturnType.IsClass)
                                        {
                                            return t.Name.StartsWith("get_");
                                        }
                                    }
                                    return false;
                                })
                                .OrderBy(t => t.Name);

            foreach (var getter in methods.ToList())
            {
                var getterName = getter.Name;
                // Getters in this list are never written; get_Item is the indexer, which needs an
                // argument and cannot be invoked with an empty argument list.
                if (getterName == "get_Alias" ||
                    getterName == "get_AllowedResponseActions" ||
                    getterName == "get_ArchiveTag" ||
                    getterName == "get_Body" ||
                    getterName == "get_ContactSource" ||
                    getterName == "get_ConversationId" ||
                    getterName == "get_DirectoryId" ||
                    getterName == "get_DirectoryPhoto" ||
                    getterName == "get_DirectReports" ||
                    getterName == "get_EntityExtractionResult" ||
                    getterName == "get_Flag" ||
                    getterName == "get_HasPicture" ||
                    getterName == "get_IconIndex" ||
                    getterName == "get_InstanceKey" ||
                    getterName == "get_InternetMessageHeaders" ||
                    getterName == "get_IsAssociated" ||
                    getterName == "get_Item" ||
                    getterName == "get_ManagerMailbox" ||
                    getterName == "get_MimeContent" ||
                    getterName == "get_MSExchangeCertificate" ||
                    getterName == "get_NormalizedBody" ||
                    getterName == "get_Notes" ||
                    getterName == "get_PhoneticFirstName" ||
                    getterName == "get_PhoneticFullName" ||
                    getterName == "get_PhoneticLastName" ||
                    getterName == "get_PolicyTag" ||
                    getterName == "get_Preview" ||
                    getterName == "get_ReminderDueBy" ||
                    getterName == "get_RetentionDate" ||
                    getterName == "get_StoreEntryId" ||
                    getterName == "get_TextBody" ||
                    getterName == "get_UniqueBody" ||
                    getterName == "get_UserSMIMECertificate" ||
                    getterName == "get_WebClientEditFormQueryString" ||
                    getterName == "get_WebClientReadFormQueryString" ||
                    getterName == "get_WeddingAnniversary" ||
                    getterName == "get_Birthday" ||
                    getterName == "get_IsReminderSet" ||
                    getterName == "get_IsSubmitted" ||
                    getterName == "get_ReminderMinutesBeforeStart" ||
                    getterName == "get_PostalAddressIndex"
                    )
                {
                    continue;
                }

                try
                {
                    // A getter that throws, such as one for a property the PropertySet in
                    // FindContacts did not load, surfaces here wrapped by Invoke; the catch below
                    // traces it and that property gets no element.
                    var result = getter.Invoke(item, new object[] { });

                    // A null result keeps textValue null, which XElement treats as no content,
                    // giving an empty element.
                    var textValue = (string)null;

                    if (result != null)
                    {
                        // DateTime values become the date, 'T', then 24-hour time to the second,
                        // with no fraction or offset; other values use ToString, which the checks
                        // below replace for composite types.
                        textValue = (result is DateTime) ? ((DateTime)result).ToString("yyyy-MM-dd") + "T" + ((DateTime)result).ToString("HH:mm:ss") : result.ToString();

                        // kopie aller Namen - in die deserialisierte Klasse zu Konvertieren ist nicht einfach möglich
                        // da es sich bei Microsoft.Exchange.WebServices.Data um private Internale Klassen handelt
                        if (result is CompleteName)
                        {
                            ReadCompleteName(contactItem, (CompleteName)result);
                            textValue = "FullName, Title, Suffix";
                        }

                        // Kopie aller eMail Adressen
                        if (result is EmailAddressDictionary)
                        {
                            ReadEmailAddresses(contactItem, (EmailAddressDictionary)result, service);
                            textValue = "EmailAddress1, EmailAddress2, EmailAddress3";
                        }

                        // Kopie aller Extended Properties
                        if (result is ExtendedPropertyCollection)
                        {
                            ReadAllExtendedPropertys(contactItem, (ExtendedPropertyCollection)result);
                            // Empty text leaves the ExtendedProperties element empty; the values
                            // are in the JalneTroProperties element instead.
                            textValue = "";
                        }

                        // Kopie aller IM Adressen
                        if (result is ImAddressDictionary)
                        {
                            ReadAddresses(contactItem, (ImAddressDictionary)result);
                            textValue = "ImAddress1, ImAddress2, ImAddress3";
                        }

                        // Kopie aller Telefon Nummern
                        if (result is PhoneNumberDictionary)
                        {
                            ReadPhoneNumbers(contactItem, (PhoneNumberDictionary)result);
                            textValue = "All Phone Numbers";
                        }

                        // Kopie aller Physical Address
                        if (result is PhysicalAddressDictionary)
                        {
                            ReadPhysicalAddress(contactItem, (PhysicalAddressDictionary)result);
                            textValue = "All Physical Address";
                        }

                        // Contact Schema wird nicht kopiert
                        if (result is ContactSchema)
                        {
                            textValue = "not implemented yet";
                        }

                        // Kopie der Service Informationen
                        if (result is ExchangeService)
                        {
                            ReadServiceInformations(contactItem, (ExchangeService)result);
                            textValue = "ServiceUri, ServiceVersion";
                        }
                    }

                    // Stripping the 'get_' prefix turns get_CompanyName into CompanyName; this
                    // element follows any elements the helpers above added.
                    var element = new XElement(getterName.Substring(4), textValue);
                    contactItem.Add(element);
                }
                catch (Exception ex)
                {
                    // Only the message is traced, and processing continues with the next getter.
                    Trace.WriteLine("ContactItemExtension.ToXml: " + ex.Message);
                }
            }

            return xDoc;
        }

        /// <summary>
        /// Null parts produce empty elements, so all three names always appear.
        /// </summary>
        private static void ReadCompleteName(XElement contactItem, CompleteName value)
        {
            // Full Name
            var element = new XElement("FullName", value.FullName);
            contactItem.Add(element);

            // Titel
            element = new XElement("Title", value.Title);
            contactItem.Add(element);

            // Suffix
            element = new XElement("Suffix", value.Suffix);
            contactItem.Add(element);
        }

        private static void ReadPhoneNumbers(XElement contactItem, PhoneNumberDictionary value)
        {
            // Every PhoneNumberKey value gets an element named after the key, in enum order, empty
            // when the contact has no number for it, so the element set never depends on which
            // numbers exist.
            foreach (var pnk in Enum.GetValues(typeof(PhoneNumberKey)).Cast<PhoneNumberKey>().ToList())
            {
                var textValue = string.Empty;
                if (value.TryGetValue(pnk, out textValue))
                {
                    var element = new XElement(pnk.ToString(), textValue);
                    contactItem.Add(element);
                }
                else
                {
                    var element = new XElement(pnk.ToString(), "");
                    contactItem.Add(element);
                }
            }
        }

        /// <summary>
        /// Each child is named by its definition name, e.g. JalneTro-Greeting for the properties
        /// FindContacts requests. A property without a name makes XElement throw, and ToXml's catch
        /// absorbs it. The wrapper is only added at the end, so in that case nothing from this
        /// collection is written.
        /// </summary>
        private static void ReadAllExtendedPropertys(XElement contactItem, ExtendedPropertyCollection value)
        {
            var extendedPropertyElement = new XElement("JalneTroProperties");
            foreach (var ep in value)
            {
                var element = new XElement(ep.PropertyDefinition.Name, ep.Value);
                extendedPropertyElement.Add(element);
            }
            contactItem.Add(extendedPropertyElement);
        }

        /// <summary>
        /// If reading either value throws, ToXml's catch skips the Service element, although
        /// ServiceUri may already have been added.
        /// </summary>
        private static void ReadServiceInformations(XElement contactItem, ExchangeService value)
        {
            // ServiceURI
            var element = new XElement("ServiceUri", value.Url.AbsoluteUri);
            contactItem.Add(element);

            // ServiceVersion
            element = new XElement("ServiceVersion", value.ServerInfo.VersionString);
            contactItem.Add(element);
        }

        private static void ReadPhysicalAddress(XElement contactItem, PhysicalAddressDictionary value)
        {
            // For each PhysicalAddressKey value, a present address becomes an element with all
            // five parts as children, empty where a part is missing; an absent address becomes an
            // empty element of the same name.
            foreach (var pkt in Enum.GetValues(typeof(PhysicalAddressKey)).Cast<PhysicalAddressKey>().ToList())
            {
                var textValue = new PhysicalAddressEntry();
                if (value.TryGetValue(pkt, out textValue))
                {
                    var element = new XElement(pkt.ToString());
                    if (!string.IsNullOrEmpty(textValue.City))
                    {
                        element.Add(new XElement("City", textValue.City));
                    }
                    else
                    {
                        element.Add(new XElement("City", ""));
                    }
                    if (!string.IsNullOrEmpty(textValue.CountryOrRegion))
                    {
                        element.Add(new XElement("CountryOrRegion", textValue.CountryOrRegion));
                    }
                    else
                    {
                        element.Add(new XElement("CountryOrRegion", ""));
                    }
                    if (!string.IsNullOrEmpty(textValue.PostalCode))
                    {
                        element.Add(new XElement("PostalCode", textValue.PostalCode));
                    }
                    else
                    {
                        element.Add(new XElement("PostalCode", textValue.PostalCode));
                    }
                    if (!string.IsNullOrEmpty(textValue.State))
                    {
                        element.Add(new XElement("State", textValue.State));
                    }
                    else
                    {
                        element.Add(new XElement("State", ""));
                    }
                    if (!string.IsNullOrEmpty(textValue.Street))
                    {
                        element.Add(new XElement("Street", textValue.Street));
                    }
                    else
                    {
                        element.Add(new XElement("Street", ""));
                    }
                    contactItem.Add(element);
                }
                else
                {
                    var element = new XElement(pkt.ToString(), string.Empty);
                    contactItem.Add(element);
                }
            }
        }

        /// <summary>
        /// Always writes ImAddress1 to ImAddress3 in that order; a missing key and an empty value
        /// both give an empty element.
        /// </summary>
        private static void ReadAddresses(XElement contactItem, ImAddressDictionary value)
        {
            // ImAddress1
            var textValue = string.Empty;
            if (value.TryGetValue(ImAddressKey.ImAddress1, out textValue))
            {
                if (!string.IsNullOrEmpty(textValue))
                {
                    var element = new XElement("ImAddress1", textValue);
                    contactItem.Add(element);
                }
                else
                {
                    var element = new XElement("ImAddress1", "");
                    contactItem.Add(element);
                }
            }
            else
            {
                var element = new XElement("ImAddress1", "");
                contactItem.Add(element);
            }

            // ImAddress2
            if (value.TryGetValue(ImAddressKey.ImAddress2, out textValue))
            {
                if (!string.IsNullOrEmpty(textValue))
                {
                    var element = new XElement("ImAddress2", textValue);
                    contactItem.Add(element);
                }
                else
                {
                    var element = new XElement("ImAddress2", "");
                    contactItem.Add(element);
                }
            }
            else
            {
                var element = new XElement("ImAddress2", "");
                contactItem.Add(element);
            }


            // ImAddress3
            if (value.TryGetValue(ImAddressKey.ImAddress3, out textValue))
            {
                if (!string.IsNullOrEmpty(textValue))
                {
                    var element = new XElement("ImAddress3", textValue);
                    contactItem.Add(element);
                }
                else
                {
                    var element = new XElement("ImAddress3", "");
                    contactItem.Add(element);
                }
            }
            else
            {
                var element = new XElement("ImAddress3", "");
                contactItem.Add(element);
            }
        }

        /// <summary>
        /// Writes EmailAddress1 to EmailAddress3, blanking a later slot whose address equals an
        /// earlier one, with an ordinal, case-sensitive comparison. Example: slots 'a@x', 'a@x',
        /// 'b@y' give 'a@x', empty, 'b@y'; slots 'a@x', absent, 'a@x' give 'a@x', empty, empty.
        /// </summary>
        private static void ReadEmailAddresses(XElement contactItem, EmailAddressDictionary value, ExchangeService service)
        {
            var emailAddress1 = new EmailAddress();
            // A missing key makes TryGetValue set emailAddress1 to null, which is why the
            // comparisons below use ?.
            if (value.TryGetValue(EmailAddressKey.EmailAddress1, out emailAddress1))
            {
                var element = new XElement("EmailAddress1", emailAddress1.Address);
                contactItem.Add(element);
            }
            else
            {
                var element = new XElement("EmailAddress1", string.Empty);
                contactItem.Add(element);
            }

            EmailAddress emailAddress2;
            if (value.TryGetValue(EmailAddressKey.EmailAddress2, out emailAddress2))
            {
                if (string.Equals(emailAddress2.Address, emailAddress1?.Address))
                {
                    var element = new XElement("EmailAddress2", string.Empty);
                    contactItem.Add(element);
                }
                else
                {
                    var element = new XElement("EmailAddress2", emailAddress2.Address);
                    contactItem.Add(element);
                }
            }
            else
            {
                var element = new XElement("EmailAddress2", string.Empty);
                contactItem.Add(element);
            }

            EmailAddress emailAddress3;
            if (value.TryGetValue(EmailAddressKey.EmailAddress3, out emailAddress3))
            {
                if (string.Equals(emailAddress3.Address, emailAddress1?.Address) || string.Equals(emailAddress3.Address, emailAddress2?.Address))
                {
                    var element = new XElement("EmailAddress3", string.Empty);
                    contactItem.Add(element);
                }
                else
                {
                    var element = new XElement("EmailAddress3", emailAddress3.Address);
                    contactItem.Add(element);
                }
            }
            else
            {
                var element = new XElement("EmailAddress3", string.Empty);
                contactItem.Add(element);
            }
        }

        /// <summary>
        /// Returns the mailbox address of the first match the server reports for the name, or null
        /// when there is none; exceptions from ResolveName reach the caller unchanged.
        /// </summary>
        public static string ResolveToSmtpAddress(string address, ExchangeService service)
        {
            try
            {
                var nameResolutions = service.ResolveName(address);
                foreach (var nameResolution in nameResolutions)
                {
                    return nameResolution.Mailbox.Address;
                }

                return null;
            }
            catch (Exception)
            {
                throw;
            }
        }

    }
}
