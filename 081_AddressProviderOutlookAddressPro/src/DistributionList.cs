/*
 * Wraps one Outlook distribution list item, which is found again by its entry id on every call; Id
 * is the only link to Outlook, and Validate may replace it. GetContactList turns each member into
 * a ContactItem, using a linked Outlook contact, an Exchange user, or just the address. Save
 * follows the same resolve-then-save steps as Addressbook. It checks the caller's resolved
 * conflicts, removes all members, writes each contact to an Outlook contact, and adds it back as a
 * member by email address. Member changes are stored in Outlook only by the final Save on the list
 * item.
 */
namespace AddressProvider.OutlookAddressProvider
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Xsl;
    using Microsoft.Practices.Prism.Logging;
    using NetOffice.OutlookApi;
    using NetOffice.OutlookApi.Enums;
    using JalneTro.Core.Interfaces;
    using JalneTro.Shared.Contact;
    using JalneTro.Shared.Helper;
    using ApplicationHelper = JalneTro.Core.Helper.ApplicationHelper;

    public class DistributionList : IDistributionList
    {
        private readonly ILoggerFacade _logger;

        /// <summary>
        /// entryId must be the item's Outlook entry id; Name is only a cached label, which Rename
        /// and Validate keep in step with the item.
        /// </summary>
        public DistributionList(string entryId, string name, ILoggerFacade logger)
        {
            this._logger = logger;

            this.Id = entryId;
            this.Name = name;
        }

        #region Implementation of IDistributionList

        public string Id { get; private set; }

        public string Name { get; private set; }

        public void Rename(string name)
        {
            // COM failures, such as an id Outlook cannot find, are swallowed, so Rename never
            // reports an error. Name is changed before the item is saved, so a failed save can
            // leave the cached Name different from Outlook.
            try
            {
                var outlookApplication = ApplicationHelper.OutlookApplication;
                var session = outlookApplication.Session;

                // An id that no longer maps to a distribution list leaves both Name and the item
                // unchanged.
                if (!(session.GetItemFromID(this.Id) is DistListItem distListItem))
                {
                    return;
                }

                this.Name = name;

                distListItem.DLName = name;
                distListItem.Save();
            }
            catch (COMException)
            {
            }
        }

        public void Delete()
        {
            try
            {
                var outlookApplication = ApplicationHelper.OutlookApplication;
                var session = outlookApplication.Session;

                // The item is removed only when the id still maps to a distribution list; COM
                // errors are ignored, as in Rename.
                if (!(session.GetItemFromID(this.Id) is DistListItem distListItem))
                {
                    return;
                }

                distListItem.Delete();
            }
            catch (COMException)
            {
            }
        }

        public IEnumerable<ContactItem> GetContactList()
        {
            var outlookApplication = ApplicationHelper.OutlookApplication;
            var session = outlookApplication.Session;

            session.GetDefaultFolder(OlDefaultFolders.olFolderContacts);

            // A missing item, or one that is not a list, gives an empty list rather than null.
            if (!(session.GetItemFromID(this.Id) is _DistListItem distListItem))
            {
                return new List<ContactItem>();
            }

            var contactList = new List<ContactItem>();

            // Members are numbered from 1 to MemberCount.
            for (var i = 1; i <= distListItem.MemberCount; i++)
            {
                try
                {
                    // Each member's address becomes a new recipient, resolved if needed, so that
                    // its address entry can be queried.
                    var recipient = session.CreateRecipient(distListItem.GetMember(i).Address);

                    if (!recipient.Resolved)
                    {
                        recipient.Resolve();
                    }

                    var contactItem = recipient.AddressEntry.GetContact();
                    ExchangeUser exchangeUser = null;

                    // Exchange data is fetched only for address entries of type "EX".
                    if (recipient.AddressEntry.Type == "EX")
                    {
                        exchangeUser = recipient.AddressEntry.GetExchangeUser();
                    }

                    // A linked Outlook contact takes first place. Without one, an entry with no
                    // Exchange user gives a contact built only from its id and address. Otherwise
                    // the Exchange user's fields fill the contact.
                    if (contactItem != null)
                    {
                        var map = ContactUtil.Convert(contactItem);
                        contactList.Add(map);
                    }
                    else if (exchangeUser == null)
                    {
                        contactList.Add(ContactUtil.Convert(recipient.AddressEntry.ID, recipient.AddressEntry.Address));
                    }
                    else
                    {
                        contactList.Add(ContactUtil.Convert(recipient.AddressEntry.ID, exchangeUser.BusinessTelephoneNumber,
                                                           exchangeUser.City, exchangeUser.CompanyName, exchangeUser.Department,
                                                           exchangeUser.FirstName, exchangeUser.JobTitle, exchangeUser.LastName,
                                                           exchangeUser.MobileTelephoneNumber, exchangeUser.PostalCode,
                                                           exchangeUser.PrimarySmtpAddress, exchangeUser.StreetAddress));
                    }
                }
                catch (Exception exception)
                {
                    // A failure on one member is logged and that member is left out; the other
                    // members are still read.
                    this._logger.Log(exception.Message, Category.Exception, Priority.High);
                }
            }

            return contactList;
        }

        public void Validate()
        {
            var outlookApplication = ApplicationHelper.OutlookApplication;
            var session = outlookApplication.Session;

            try
            {
                // Only a COMException from the lookup leads to recreation: a new, empty list under
                // the cached Name is saved, and its entry id replaces Id, so later calls reach the
                // new item. The old members are not copied. If the lookup returns something that
                // is not a distribution list, a plain Exception goes to the caller instead.
                if (session.GetItemFromID(this.Id) as DistListItem == null)
                {
                    throw new Exception();
                }
            }
            catch (COMException)
            {
                if (outlookApplication.CreateItem(OlItemType.olDistributionListItem) is DistListItem distListItem)
                {
                    distListItem.DLName = this.Name;
                    distListItem.Save();

                    this.Id = distListItem.EntryID;
                }
            }
        }

        public IEnumerable<ContactConflict> ResolveContacts(IEnumerable<ContactItem> contactList)
        {
            // The result depends only on the contacts, not on this list's members.
            return ContactUtil.ResolveContacts(contactList);
        }

        public void Save(IEnumerable<ContactItem> contactList, IEnumerable<ContactConflict> conflictList)
        {
            var outlookApplication = ApplicationHelper.OutlookApplication;
            var session = outlookApplication.Session;

            // Before anything in Outlook changes, an InvalidOperationException is thrown when
            // ContactUtil.HasNewConflicts finds conflicts that the caller's list does not hold.
            var originalConflictList = ContactUtil.ResolveContacts(contactList);

            var conflicts = conflictList as IList<ContactConflict> ?? conflictList.ToList();
            if (ContactUtil.HasNewConflicts(originalConflictList, conflicts))
            {
                throw new InvalidOperationException("Contacts changed since last call to ResolveContacts.");
            }

            DistListItem distListItem = null;
            try
            {
                // A COMException during the lookup is swallowed. An unknown id makes Save return
                // without writing anything, even after the contacts have passed the check.
                distListItem = session.GetItemFromID(this.Id) as DistListItem;
            }
            catch (COMException)
            {
            }

            if (distListItem == null)
            {
                return;
            }

            var recipientList = new List<Recipient>();

            // Members are all collected first and removed afterwards, because removing a member
            // while walking indexes 1 to MemberCount changes the count and the numbering.
            for (var i = 1; i <= distListItem.MemberCount; i++)
            {
                var recipient = distListItem.GetMember(i);
                recipient.Resolve();
                recipientList.Add(recipient);
            }

            foreach (var recipient in recipientList)
            {
                distListItem.RemoveMember(recipient);
            }

            // As in Addressbook, the embedded stylesheet is compiled once and used for every
            // contact.
            var transformer = new XslCompiledTransform();
            var xslDocument = XDocument.Load(Assembly.GetAssembly(typeof(DistributionList)).GetManifestResourceStream("AddressProvider.OutlookAddressProvider.Resources.JalneTroToOutlook.xsl"));
            transformer.SafeLoadWithEmbeddedImportFiles(xslDocument.CreateReader());

            foreach (var conflictItem in conflicts)
            {
                try
                {
                    _ContactItem contactItem = null;

                    switch (conflictItem.Resolution)
                    {
                        case ConflictResolutionEnum.CreateNew:
                            contactItem = outlookApplication.CreateItem(OlItemType.olContactItem) as _ContactItem;
                            break;
                        case ConflictResolutionEnum.UpdateExisting:
                            contactItem = session.GetItemFromID(conflictItem.SelectedItem.AddressProviderData.Where(t => t.Name == "outlook").FirstOrDefault().Id) as _ContactItem;
                            break;

                        // default: Let it be null, so this entry will be skipped.
                    }

                    if (contactItem != null)
                    {
                        var contact = conflictItem.Contact;

                        // The caller's contact is left unchanged; only the clone loses the
                        // "outlook" entry and the IsWritable marker.
                        if (contact.ExtendentFields.Any(x => x.Key == "IsWritable" && x.Value == "false"))
                        {
                            contact = contact.Clone();
                            contact.AddressProviderData.RemoveAll(t => t.Name == "outlook");
                            contact.ExtendentFields.RemoveAll(x => x.Key == "IsWritable" && x.Value == "false");
                        }

                        var xmlString = XmlHelper.Serialize(contact);

                        XmlDocument doc = new XmlDocument();
                        doc.LoadXml(xmlString);

                        XDocument output = new XDocument();
                        using (XmlWriter writer = output.CreateWriter())
                        {
                            transformer.Transform(doc, writer);
                        }

                        try
                        {
                            // If filling the chosen item fails, a new contact is created from the
                            // same output, and that new contact becomes the member.
                            contactItem.FromXml(output);
                        }
                        catch (Exception)
                        {
                            System.Diagnostics.Trace.TraceWarning("Error updating existing contact -> trying to create a new one");
                            contactItem = outlookApplication.CreateItem(OlItemType.olContactItem) as _ContactItem;
                            contactItem.FromXml(output);
                        }

                        // The member address is the first non-empty one of Email1, Email2 and
                        // Email3, trimmed.
                        var email = !string.IsNullOrEmpty(contactItem.Email1Address) ? contactItem.Email1Address.Trim()
                                    : (!string.IsNullOrEmpty(contactItem.Email2Address) ? contactItem.Email2Address.Trim()
                                       : contactItem.Email3Address.Trim());

                        // Email address may be empty when a new contact without any email address has been created.
                        if (string.IsNullOrEmpty(email))
                        {
                            // Example: FullNameAndCompany "Doe, Jane" becomes "Doe.Jane", then a
                            // hyphen and the first eight characters of a new GUID are added before
                            // the fixed domain. The address is stored as Email1, so the saved
                            // contact carries the address the recipient is built from.
                            email = $"{contactItem.FullNameAndCompany.Replace(" ", "").Replace(",", ".")}-{Guid.NewGuid().ToString().Substring(0, 8)}@your-domain.com";
                            contactItem.Email1Address = email;
                        }

                        // The contact is saved before the recipient is created from its address.
                        contactItem.Save();

                        var recipient = session.CreateRecipient(email);
                        if (!recipient.Resolved)
                        {
                            recipient.Resolve();
                        }

                        // If one contact's access is denied, that contact is handled below, and
                        // the list keeps the members added up to that point.
                        distListItem.AddMember(recipient);
                    }
                }
                catch (UnauthorizedAccessException exception)
                {
                    // The warning is logged, a name is built from AddressType as in Addressbook, a
                    // dialog is shown, and the loop goes on to the next conflict.
                    this._logger.Log(exception.Message, Category.Warn, Priority.Low);

                    var name = string.Empty;
                    switch (conflictItem.Contact.AddressType)
                    {
                        case AddressTypEnum.CompanyAndPersonData:
                            name = conflictItem.Contact.Company.CompanyName.Lines.Aggregate(name, (current, line) => current + line + " ")
                                   + conflictItem.Contact.Person.FirstName + " " + conflictItem.Contact.Person.LastName;
                            break;
                        case AddressTypEnum.CompanyData:
                            name = conflictItem.Contact.Company.CompanyName.Lines.Aggregate(name, (current, line) => current + line + " ").TrimEnd();
                            break;
                        case AddressTypEnum.PersonData:
                            name = conflictItem.Contact.Person.FirstName + " " + conflictItem.Contact.Person.LastName;
                            break;
                    }

                    MessageBox.Show(string.Format(Resource.DialogSaveContactFailed, name), Resource.DialogSaveContactFailedCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            // The removals and additions are stored here in one save. An exception other than an
            // access denial ends the method before this line, so none of the changes are saved.
            distListItem.Save();
        }

        #endregion
    }
}
