/*
 * Converts Outlook contacts and Exchange users into JalneTro ContactItem and ContactList objects.
 * It also decides, for each incoming contact, whether to create a new Outlook contact, update an
 * existing one, or ask the user. Outlook contacts are serialized with ContactItemExtension.ToXml
 * and collected under a ContactItems root. They then run through an XSLT embedded in the assembly,
 * which is loaded once in the static constructor and shared by all calls, and the result is
 * deserialized into a ContactList. ResolveContacts searches the default Contacts folder by stored
 * entry IDs, then provider-data user properties, then name-based filters, with SetConflictData
 * recording candidates; HasNewConflicts copies earlier resolutions onto unresolved conflicts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;
using JalneTro.Core.Helper;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Helper;
using ContactItem = JalneTro.Shared.Contact.ContactItem;

namespace AddressProvider.OutlookAddressProvider
{
    public static class ContactUtil
    {
        #region Constructors

        /// <summary>
        /// Runs once before first use; if the embedded XSLT resource is missing or does not load,
        /// the type cannot be initialized and every Convert call fails.
        /// </summary>
        static ContactUtil()
        {
            Transformer = new XslCompiledTransform();
            var outlookToJalneTroXslDocument = XDocument.Load(Assembly.GetAssembly(typeof(ContactUtil)).GetManifestResourceStream("AddressProvider.OutlookAddressProvider.Resources.OutlookToJalneTro.xsl"));
            Transformer.SafeLoadWithEmbeddedImportFiles(outlookToJalneTroXslDocument.CreateReader());
        }

        #endregion

        #region Fields

        /// <summary>
        /// Compiled XSLT that maps the ContactItems XML from ToXml to the serialized ContactList
        /// form.
        /// </summary>
        private static readonly XslCompiledTransform Transformer;

        #endregion

        #region Methods

        /// <summary>
        /// Converts a contact item from outlook in a contact item of JalneTro 
        /// </summary>
        /// <param name="item">Outlook contact item</param>
        /// <returns>JalneTro contact item</returns>
        internal static ContactItem Convert(_ContactItem item)
        {
            // Routes a single contact through the list conversion; returns null if the transform
            // yields no contact.
            var uncompleteList = Convert(new[] { item });
            return uncompleteList.ContactItems.FirstOrDefault();
        }

        /// <summary>
        /// Converts contact items from outlook to contact items of JalneTro 
        /// </summary>
        /// <param name="items">Outlook contact items</param>
        /// <returns>List of Jalnetro contact items</returns>
        internal static ContactList Convert(IEnumerable<_ContactItem> items)
        {
            var xmlRoot = new XElement("ContactItems");
            // Each contact's ContactItem root becomes one child of ContactItems, in input order.
            items.Select(x => x.ToXml().Root).ToList().ForEach(xmlRoot.Add);

            // Copies into an XmlDocument because that is the input type of the XSLT-based
            // overload.
            var xmlDoc = new XmlDocument();
            using (var reader = xmlRoot.CreateReader())
            {
                xmlDoc.Load(reader);
            }

            return Convert(xmlDoc);
        }

        /// <summary>
        /// Converts a Xml document which contains outlook contact items to Jalnetro contact items
        /// </summary>
        /// <param name="outlookToJalneTroXml">Xml document containing outlook contact items</param>
        /// <returns>List of JalneTro contact items</returns>
        public static ContactList Convert(XmlDocument outlookToJalneTroXml)
        {
            using (var memStream = new MemoryStream())
            {
                var xmlEncoding = new UTF8Encoding();

                var writer = new XmlTextWriter(memStream, xmlEncoding);
                // The transform writes UTF-8 XML into the memory stream, which is then read back
                // as a ContactList.
                Transformer.Transform(outlookToJalneTroXml, writer);

                // Rewinds the stream so deserialization starts at the beginning of the transformed
                // output.
                memStream.Position = 0;

                return XmlHelper.DeserializeNotStrict<ContactList>(memStream);
            }
        }

        /// <summary>
        /// Converts outlook exchange users to JalneTro contact items
        /// </summary>
        /// <param name="exchangeUsers">Exchange users</param>
        /// <returns>Returns the Jalnetro contact items</returns>
        internal static ContactList Convert(IEnumerable<ExchangeUser> exchangeUsers)
        {
            var contactItem = new ContactList();
            foreach (var exchangeUser in exchangeUsers)
            {
                // Each Exchange user is mapped field by field through the string overload, keeping
                // input order.
                var item = Convert(exchangeUser.ID,
                                      exchangeUser.BusinessTelephoneNumber,
                                      exchangeUser.City,
                                      exchangeUser.CompanyName,
                                      exchangeUser.Department,
                                      exchangeUser.FirstName,
                                      exchangeUser.JobTitle,
                                      exchangeUser.LastName,
                                      exchangeUser.MobileTelephoneNumber,
                                      exchangeUser.PostalCode,
                                      exchangeUser.PrimarySmtpAddress,
                                      exchangeUser.StreetAddress);

                contactItem.ContactItems.Add(item);
            }

            return contactItem;
        }

        /// <summary>
        /// Converts single exchange user to jalneTro item
        /// </summary>
        /// <param name="id">Id of exchange user</param>
        /// <param name="businessTelephoneNumber">Business telephone number of exchange user</param>
        /// <param name="city">City of exchange user</param>
        /// <param name="companyName">Company name of exchange user</param>
        /// <param name="department">Department of exchange user</param>
        /// <param name="firstName">First name of exchange user</param>
        /// <param name="jobTitle">Job title of exchange user</param>
        /// <param name="lastName">Last name of exchange user</param>
        /// <param name="mobileTelephoneNumber">Mobile phone number of exchange user</param>
        /// <param name="postalCode">Postal code of exchange user</param>
        /// <param name="primarySmtpAddress">Smtp primary address of exchange user</param>
        /// <param name="streetAddress">Street address of exchange user</param>
        /// <returns>Jalnetro contact items</returns>
        public static ContactItem Convert(string id,
                                             string businessTelephoneNumber,
                                             string city,
                                             string companyName,
                                             string department,
                                             string firstName,
                                             string jobTitle,
                                             string lastName,
                                             string mobileTelephoneNumber,
                                             string postalCode,
                                             string primarySmtpAddress,
                                             string streetAddress)
        {
            // Exchange users become company-and-person records, and the primary SMTP address
            // always becomes the preferred direct email, even when empty.
            var item = new ContactItem
                           {
                               AddressType = AddressTypEnum.CompanyAndPersonData,
                               Company =
                                   new Company
                                       {
                                           CompanyName =
                                               new MultiLineText { Lines = new List<string> { companyName } },
                                           Address = new Address
                                                         {
                                                             City = new City { Name = city, ZipCode = postalCode },
                                                             Street = streetAddress
                                                         },
                                           Department = department,
                                           Communication =
                                               new List<CompanyCommunication>
                                                   {
                                                       new CompanyCommunication
                                                           {
                                                               Type = CompanyCommunicationTypeEnum.Email_direct,
                                                               Prefered = true,
                                                               Value = primarySmtpAddress
                                                           }
                                                   }
                                       },
                               Person = new Person { FirstName = firstName, LastName = lastName, Position = jobTitle },
                               Id = id
                           };
            // Mobile and business numbers are added only when not blank, so the communication list
            // holds one to three entries, all marked preferred.
            if (!String.IsNullOrWhiteSpace(mobileTelephoneNumber))
            {
                item.Company.Communication.Add(new CompanyCommunication
                {
                    Type = CompanyCommunicationTypeEnum.Mobile,
                    Value = mobileTelephoneNumber,
                    Prefered = true
                });
            }
            if (!String.IsNullOrWhiteSpace(businessTelephoneNumber))
            {
                item.Company.Communication.Add(new CompanyCommunication
                {
                    Type = CompanyCommunicationTypeEnum.Phone_direct,
                    Value = businessTelephoneNumber,
                    Prefered = true
                });
            }
            return item;
        }

        /// <summary>
        /// Builds a minimal contact that has only an id and one preferred direct email; the Person
        /// is empty.
        /// </summary>
        public static ContactItem Convert(string id, string email)
        {
            return new ContactItem
            {
                AddressType = AddressTypEnum.CompanyAndPersonData,
                Company =
                    new Company
                    {
                        Communication =
                            new List<CompanyCommunication>
                            {
                                new CompanyCommunication
                                {
                                    Type = CompanyCommunicationTypeEnum.Email_direct,
                                    Prefered = true,
                                    Value = email
                                }
                            }
                    },
                Person = new Person(),
                Id = id
            };
        }
        

        /// <summary>
        /// Returns all exsiting conflicts for the given contact list
        /// </summary>
        /// <param name="contactList">Contact list</param>
        /// <returns>List of conflicted contacts</returns>
        public static IEnumerable<ContactConflict> ResolveContacts(IEnumerable<ContactItem> contactList)
        {
            var conflictingContacs = new List<ContactConflict>();

            // All lookups use the Outlook session from the shared application helper.
            var namespac = ApplicationHelper.OutlookApplication.Session;

            foreach (var item in contactList)
            {
                var conflict = new ContactConflict(item);

                // A contact counts as writable unless an extended field IsWritable has exactly the
                // value "false"; non-writable contacts go straight to the name-based filters.
                var isWritable = !item.ExtendentFields.Any(x => x.Key == "IsWritable" && x.Value == "false");

                var contactFolder = namespac.GetDefaultFolder(OlDefaultFolders.olFolderContacts);

                if (isWritable)
                {
                    // Provider entries named "outlook" hold an Outlook entry ID, which gives a
                    // direct lookup.
                    foreach (var increasedConflictPotentialContact in item.AddressProviderData.Where(t => t.Name == "outlook"))
                    {
                        _ContactItem localContact;
                        try
                        {
                            // A lookup that throws is traced and treated as no match; `as` also
                            // gives null for items that are not contacts.
                            localContact = namespac.GetItemFromID(increasedConflictPotentialContact.Id) as _ContactItem;
                        }
                        catch(Exception ex)
                        {
                            Trace.TraceError("ContactUtil::ResolveContacts Id:{0} Ex:{1}",increasedConflictPotentialContact.Id, ex);
                            localContact = null;
                        }

                        if (localContact != null)
                        {
                            // The first ID match is proposed and accepted as UpdateExisting and
                            // selected. A second match switches to NeedsDecision, resets
                            // Resolution and keeps the first selection.
                            if (conflict.SelectedItem == null)
                            {
                                conflict.Proposal = ConflictResolutionEnum.UpdateExisting;
                                conflict.Resolution = conflict.Proposal;
                                conflict.Items.Add(Convert(localContact));
                                conflict.SelectedItem = conflict.Items[0];
                            }
                            else
                            {
                                conflict.Proposal = ConflictResolutionEnum.NeedsDecision;
                                conflict.Resolution = ConflictResolutionEnum.None;
                                conflict.Items.Add(Convert(localContact));
                            }
                        }
                    }

                    // Runs the user-property search only when no entry ID matched.
                    if (conflict.Proposal == ConflictResolutionEnum.None)
                    {
                        foreach (var ctn in conflict.Contact.AddressProviderData)
                        {
                            // Entries are skipped when name or id is empty; an empty side would
                            // become '%%' in the filter and match any value.
                            if (string.IsNullOrEmpty(ctn.Name) || string.IsNullOrEmpty(ctn.Id))
                            {
                                continue;
                            }

                            _Items localItems;
                            try
                            {
                                // The user properties store semicolon-joined lists, so LIKE '%x%'
                                // matches on substrings: Id "42" also matches a stored "142;7".
                                // Both values are quote-escaped first.
                                localItems = contactFolder.Items.Restrict(string.Format("@SQL=\"http://schemas.microsoft.com/mapi/string/{{00020329-0000-0000-C000-000000000046}}/JalneTro-AddressProviderDataName\" LIKE '%{0}%' AND \"http://schemas.microsoft.com/mapi/string/{{00020329-0000-0000-C000-000000000046}}/JalneTro-AddressProviderDataID\" LIKE '%{1}%'", EscapeFilterValue(ctn.Name),
                                                                      EscapeFilterValue(ctn.Id)));
                            }
                            catch (COMException)
                            {
                                localItems = null;
                            }

                            // Each provider entry's result goes to SetConflictData, so a later
                            // entry can overwrite the proposal set by an earlier one.
                            SetConflictData(conflict, localItems);
                        }
                    }
                }

                // Name-based matching runs for any contact still without a proposal, including
                // non-writable ones.
                if (conflict.Proposal == ConflictResolutionEnum.None)
                {
                    var filterList = new List<string>();

                    var firstName = EscapeFilterValue(item.Person.FirstName);
                    var lastName = EscapeFilterValue(item.Person.LastName);

                    // The filters go from most to least specific: street, postal code, city,
                    // birthday, then name only. Home and business values are each compared.
                    filterList.Add(
                        string.Format(
                            "[FirstName] = '{0}' and [LastName] = '{1}' and ([HomeAddressStreet] = '{2}' or [BusinessAddressStreet] = '{3}')",
                            firstName, lastName, EscapeFilterValue(item.Person.Address.Street), EscapeFilterValue(item.Company.Address.Street)));
                    filterList.Add(
                        string.Format(
                            "[FirstName] = '{0}' and [LastName] = '{1}' and ([HomeAddressPostalCode] = '{2}' or [BusinessAddressPostalCode] = '{3}')",
                            firstName, lastName, EscapeFilterValue(item.Person.Address.City.ZipCode), EscapeFilterValue(item.Company.Address.City.ZipCode)));
                    filterList.Add(
                        string.Format(
                            "[FirstName] = '{0}' and [LastName] = '{1}' and ([HomeAddressCity] = '{2}' or [BusinessAddressCity] = '{3}')",
                            firstName, lastName, EscapeFilterValue(item.Person.Address.City.Name), EscapeFilterValue(item.Company.Address.City.Name)));
                    // Birthday is inserted in its default string form and is not quote-escaped.
                    filterList.Add(string.Format("[FirstName] = '{0}' and [LastName] = '{1}' and [Birthday] = '{2}'", firstName, lastName, item.Person.Birthday));
                    filterList.Add(string.Format("[FirstName] = '{0}' and [LastName] = '{1}'", firstName, lastName));

                    // All filters run in turn. If filter one finds one contact (UpdateExisting)
                    // and the name-only filter finds three, the proposal ends as NeedsDecision.
                    foreach (var filter in filterList)
                    {
                        _Items unsureContacts;
                        try
                        {
                            // A Restrict call that throws, for example on an invalid filter,
                            // counts as no result.
                            unsureContacts = contactFolder.Items.Restrict(filter);
                        }
                        catch (COMException)
                        {
                            unsureContacts = null;
                        }

                        SetConflictData(conflict, unsureContacts);
                    }
                }

                // With no match anywhere, creating a new contact is proposed and accepted
                // directly.
                if (conflict.Proposal == ConflictResolutionEnum.None)
                {
                    conflict.Proposal = ConflictResolutionEnum.CreateNew;
                    conflict.Resolution = conflict.Proposal;
                }

                // Every input contact yields exactly one conflict entry, including those marked
                // CreateNew.
                conflictingContacs.Add(conflict);
            }

            return conflictingContacs;
        }

        /// <summary>
        /// Escapes a value so that it can be placed inside a quoted Outlook filter string
        /// </summary>
        /// <param name="value">Value to escape</param>
        /// <returns>Escaped value</returns>
        private static string EscapeFilterValue(string value)
        {
            // Doubles single quotes for quoted filter values, so "O'Neil" becomes "O''Neil"; null
            // stays null.
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Sets the conflict data with the given outlook items
        /// </summary>
        /// <param name="conflict">Actual conflict</param>
        /// <param name="outlookContacts">Items to check for potential conflicts</param>
        private static void SetConflictData(ContactConflict conflict, _Items outlookContacts)
        {
            // A failed or missing search result leaves the conflict unchanged.
            if (outlookContacts == null)
            {
                return;
            }

            try
            {
                // Only contact items are counted; other item types in the result are ignored.
                if (outlookContacts.Count(x => x is _ContactItem) > 1)
                {
                    // Several matches always need a decision; Resolution is left as it was.
                    conflict.Proposal = ConflictResolutionEnum.NeedsDecision;

                    try
                    {
                        var index = 0;
                        foreach (var localContact in outlookContacts.OfType<_ContactItem>())
                        {
                            // Skips candidates already listed, comparing EntryID with the ids in
                            // each listed item's provider data.
                            if (!conflict.Items.Any(t => t.AddressProviderData.Any(u => u.Id == localContact.EntryID)))
                            {
                                conflict.Items.Add(Convert(localContact));

                                var lastContact = conflict.Items.Last();
                                // The last added candidate whose person street, postal code or
                                // city equals the incoming contact's is selected; otherwise index
                                // 0 is used.
                                if (conflict.Contact.Person.Address.Street == lastContact.Person.Address.Street ||
                                    conflict.Contact.Person.Address.City.ZipCode == lastContact.Person.Address.City.ZipCode ||
                                    conflict.Contact.Person.Address.City.Name == lastContact.Person.Address.City.Name)
                                {
                                    index = conflict.Items.Count - 1;
                                }
                            }
                        }

                        conflict.SelectedItem = conflict.Items[index];
                        return;
                    }
                    catch (COMException ex)
                    {
                        Trace.TraceError("ComException thrown iterating over outlook contacts: " + ex);
                        return;
                    }
                }

                // Only one contact should remain after the increase
                if (outlookContacts.Count(x => x is _ContactItem) == 1)
                {
                    var localContact = outlookContacts.OfType<_ContactItem>().First();

                    // If the incoming contact has no entry with both an id and a name, one match
                    // still needs a decision.
                    if (!conflict.Contact.AddressProviderData.Any(t => !String.IsNullOrWhiteSpace(t.Id) && !String.IsNullOrWhiteSpace(t.Name)))
                    {
                        conflict.Proposal = ConflictResolutionEnum.NeedsDecision;
                    }
                    else if (localContact != null)
                    {
                        UserProperty providerIds;
                        try
                        {
                            // A failed Find counts the property as absent.
                            providerIds = localContact.UserProperties.Find("JalneTro-AddressProviderDataID", true);
                        }
                        catch (COMException)
                        {
                            providerIds = null;
                        }

                        UserProperty providerNames;
                        try
                        {
                            providerNames = localContact.UserProperties.Find("JalneTro-AddressProviderDataName", true);
                        }
                        catch (COMException)
                        {
                            providerNames = null;
                        }

                        /*
                         * If there is no provider data in the outlook contact but the contact to save also has none or it has provider data form the same provider, save it
                         * Else propose selecting from the list
                         */
                        if ((providerIds == null && conflict.Contact.AddressProviderData.All(t => t.Id == null))
                            || (providerIds != null && conflict.Contact.AddressProviderData.Any(t => System.Convert.ToString(providerIds.Value).Split(';').Contains(t.Id)))
                            || (providerNames == null && conflict.Contact.AddressProviderData.All(t => t.Name == null))
                            || (providerNames != null && conflict.Contact.AddressProviderData.Any(t => System.Convert.ToString(providerNames.Value).Split(';').Contains(t.Name))))
                        {
                            // Stored lists are split on ';' and compared exactly, so a stored
                            // "a;b" matches an incoming Id "b". Any one of the four conditions is
                            // enough to update.
                            conflict.Proposal = ConflictResolutionEnum.UpdateExisting;
                            conflict.Resolution = conflict.Proposal;
                        }
                        else
                        {
                            conflict.Proposal = ConflictResolutionEnum.NeedsDecision;
                        }
                    }
                    else
                    {
                        conflict.Proposal = ConflictResolutionEnum.UpdateExisting;
                        conflict.Resolution = conflict.Proposal;
                    }

                    // Adds the match unless it is already listed and selects Items[0], which is
                    // the first listed candidate and not necessarily this one.
                    if (localContact != null && !conflict.Items.Any(t => t.AddressProviderData.Any(u => u.Id == localContact.EntryID)))
                    {
                        conflict.Items.Add(Convert(localContact));
                        conflict.SelectedItem = conflict.Items[0];
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other failure is traced, and the conflict keeps whatever state it reached.
                Trace.TraceError("Exception setting conflict data: {0}", ex);
            }
        }

        /// <summary>
        /// Checks if the given conflict and the internal conflict list contain a conflict
        /// </summary>
        /// <param name="conflicts">Contacts</param>
        /// <param name="conflictList">ContactConflict list</param>
        /// <returns>Returns if new conflicts </returns>
        public static bool HasNewConflicts(IEnumerable<ContactConflict> conflicts, IEnumerable<ContactConflict> conflictList)
        {
            // Only conflicts still open (None or NeedsDecision) take over an earlier resolution.
            foreach (var localConflict in conflicts.Where(t => t.Resolution == ConflictResolutionEnum.None || t.Resolution == ConflictResolutionEnum.NeedsDecision))
            {
                // Matches by Contact.Equals; the resolution is copied only when exactly one
                // earlier conflict matches, and zero or several matches leave it unchanged.
                var matchingConflicts = conflictList.Where(t => t.Contact.Equals(localConflict.Contact));
                if (matchingConflicts.Count() == 1)
                {
                    var matchingConflict = matchingConflicts.First();
                    localConflict.Resolution = matchingConflict.Resolution;
                }
            }

            // True when any conflict is still open after the copying.
            return conflicts.Any(t => t.Resolution == ConflictResolutionEnum.None || t.Resolution == ConflictResolutionEnum.NeedsDecision);
        }

        #endregion
    }
}
