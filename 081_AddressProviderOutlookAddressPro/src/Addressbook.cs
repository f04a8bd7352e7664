/*
 * Wraps one Outlook address source behind IAddressbook. The source is either a contacts folder,
 * found by its entry id, or a MAPI address list, which is read-only. Every folder operation
 * fetches the folder from the session again by Id through Current, so no live folder object is
 * kept between calls. Each method that changes data returns early for address-list books. Saving
 * contacts takes two steps: callers first call ResolveContacts and choose a resolution for each
 * conflict, then pass the same contacts and the resolved conflicts to Save, which checks them
 * again before writing.
 */
namespace AddressProvider.OutlookAddressProvider
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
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

    public class Addressbook : IAddressbook
    {
        /// <summary>
        /// Receives a warning for each contact whose save is refused, and is passed on to every
        /// DistributionList this book creates.
        /// </summary>
        private readonly ILoggerFacade _logger;

        #region Constructors

        /// <summary>
        /// Constructor to be used if the address book is a MAPI folder
        /// </summary>
        public Addressbook(string entryId, string storeId, string name, bool isWritable, bool isLocal, ILoggerFacade logger)
        {
            // Only the entry id is used to find the folder again; StoreId is kept but never read
            // inside this class.
            this.Id = entryId;
            this.StoreId = storeId;
            this.Name = name;
            this.IsWritable = isWritable;
            this.IsLocal = isLocal;
            this._logger = logger;

            this.IsMapiFolder = true;
        }

        /// <summary>
        /// Constructor to be used if the address book is a MAPI address list
        /// </summary>
        public Addressbook(AddressList addressList, ILoggerFacade logger)
        {
            // Address-list books leave Id and StoreId null, and the IsMapiFolder checks keep every
            // session lookup away from them.
            this.AddressList = addressList;
            this.Name = addressList.Name;
            this.IsWritable = false;
            this.IsLocal = false;
            this._logger = logger;

            this.IsMapiFolder = false;
        }

        #endregion

        #region Implementation of IAddressbook

        public AddressList AddressList { get; private set; }

        public bool IsMapiFolder { get; private set; }

        public string StoreId { get; private set; }

        public string Id { get; private set; }

        public string Name { get; private set; }

        public bool IsWritable { get; private set; }

        public bool IsLocal { get; private set; }

        public IDistributionList CreateDistributionList(string name)
        {
            // Address-list books cannot hold distribution lists, so callers must handle a null
            // result.
            if (!this.IsMapiFolder)
            {
                return null;
            }

            DistributionList distributionList = null;
            // The item is created through the application, not inside this folder. If the new item
            // is not a DistListItem, nothing is saved and null is returned. Save must run before
            // EntryID is read, because the new DistributionList uses that id to find the item
            // later.
            if (ApplicationHelper.OutlookApplication.CreateItem(OlItemType.olDistributionListItem) is DistListItem distListItem)
            {
                distListItem.DLName = name;
                distListItem.Save();
                distributionList = new DistributionList(distListItem.EntryID, distListItem.DLName, this._logger);
            }

            return distributionList;
        }

        /// <summary>
        /// The distribution lists held in this folder, under their names. Address-list books have none.
        /// </summary>
        public IEnumerable<IDistributionList> GetDistributionList()
        {
            // Current is read only once, because each read does a fresh session lookup.
            var current = this.Current;
            if (current == null)
            {
                return Enumerable.Empty<IDistributionList>();
            }

            // OfType skips items in the folder that are not lists, and ToList builds all the
            // wrappers before returning.
            return current.Items.OfType<DistListItem>().Select(x => new DistributionList(x.EntryID, x.DLName, this._logger)).ToList();
        }

        public IEnumerable<ContactConflict> ResolveContacts(IEnumerable<ContactItem> contactList)
        {
            // Address-list books report no conflicts and their Save does nothing, so both save
            // steps are no-ops for them.
            if (!this.IsMapiFolder)
            {
                return Enumerable.Empty<ContactConflict>();
            }

            return ContactUtil.ResolveContacts(contactList);
        }

        public void Save(IEnumerable<ContactItem> contactList, IEnumerable<ContactConflict> conflictList)
        {
            if (!this.IsMapiFolder)
            {
                return;
            }

            var outlookApplication = ApplicationHelper.OutlookApplication;
            var session = outlookApplication.Session;

            // The conflicts are worked out again from the same contacts and compared with the
            // caller's list by ContactUtil.HasNewConflicts. If it reports new ones, nothing is
            // written.
            var originalConflictList = ContactUtil.ResolveContacts(contactList);

            // Converting to a list once means the sequence is enumerated a single time, then used
            // by both the check and the loop.
            var conflicts = conflictList as IList<ContactConflict> ?? conflictList.ToList();
            if (ContactUtil.HasNewConflicts(originalConflictList, conflicts))
            {
                throw new InvalidOperationException("Contacts changed since last call to ResolveContacts.");
            }

            // The stylesheet embedded in this assembly is loaded once per call and reused for
            // every contact.
            var transformer = new XslCompiledTransform();
            var xslDocument = XDocument.Load(Assembly.GetAssembly(typeof(Addressbook)).GetManifestResourceStream("AddressProvider.OutlookAddressProvider.Resources.JalneTroToOutlook.xsl"));
            transformer.SafeLoadWithEmbeddedImportFiles(xslDocument.CreateReader());

            foreach (var conflictItem in conflicts)
            {
                try
                {
                    _ContactItem contactItem = null;

                    // CreateNew makes a fresh Outlook contact. UpdateExisting opens the item whose
                    // id is in the selected item's provider data entry named "outlook". Any other
                    // resolution leaves contactItem null, so that conflict is skipped.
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

                        // A contact marked IsWritable "false" is cloned so the caller's object
                        // keeps its data. The clone loses its "outlook" provider entry and the
                        // marker before it is serialized.
                        if (contact.ExtendentFields.Any(x => x.Key == "IsWritable" && x.Value == "false"))
                        {
                            contact = contact.Clone();
                            contact.AddressProviderData.RemoveAll(t => t.Name == "outlook");
                            contact.ExtendentFields.RemoveAll(x => x.Key == "IsWritable" && x.Value == "false");
                        }

                        // The contact goes through three forms: an XML string, an XmlDocument, and
                        // the stylesheet's output in an XDocument. FromXml then applies that
                        // output to the Outlook item.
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
                            // If filling the chosen item fails, a new contact item is created and
                            // filled with the same output instead, and the failed item is not
                            // saved.
                            contactItem.FromXml(output);
                        }
                        catch (Exception)
                        {
                            System.Diagnostics.Trace.TraceWarning("Error updating existing contact -> trying to create new one");
                            contactItem = outlookApplication.CreateItem(OlItemType.olContactItem) as _ContactItem;
                            contactItem.FromXml(output);
                        }

                        contactItem.Save();
                    }
                }
                catch (UnauthorizedAccessException exception)
                {
                    // Only access denials are caught for each contact: the failure is logged, the
                    // contact's name is shown to the user, and the loop moves on to the next
                    // conflict. Any other exception ends the whole save.
                    this._logger.Log(exception.Message, Category.Warn, Priority.Low);

                    var name = string.Empty;
                    // Example: company lines "North" and "Ltd" with person Jane Doe give "North
                    // Ltd Jane Doe" for CompanyAndPersonData, and "North Ltd" for CompanyData,
                    // where TrimEnd drops the trailing space. Any other type leaves the name
                    // empty.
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
        }

        public void Save()
        {
            if (!this.IsMapiFolder)
            {
                return;
            }

            // A writable folder is left untouched; a folder that is not writable has every item
            // removed.
            if (this.IsWritable)
            {
                return;
            }

            var current = this.Current;
            if (current == null)
            {
                return;
            }

            // Item indexes start at 1 and removing an item shifts later indexes down, so counting
            // down from Count keeps each index valid.
            for (var i = current.Items.Count; i >= 1; i--)
            {
                current.Items.Remove(i);
            }
        }

        public void Delete()
        {
            if (!this.IsMapiFolder)
            {
                return;
            }

            var outlookApplication = ApplicationHelper.OutlookApplication;
            var session = outlookApplication.Session;

            // The folder is looked up again by entry id and deleted only if it is found.
            var folder = session.GetFolderFromID(this.Id);
            if (folder != null)
            {
                folder.Delete();
            }
        }

        #endregion


        #region Internal stuff

        /// <summary>
        /// Does a fresh session lookup on every read and returns null for address-list books, so
        /// callers should read it once into a local.
        /// </summary>
        internal MAPIFolder Current
        {
            get
            {
                if (!this.IsMapiFolder)
                {
                    return null;
                }

                var outlookApplication = ApplicationHelper.OutlookApplication;
                var session = outlookApplication.Session;

                return session.GetFolderFromID(this.Id);
            }
        }

        #endregion
    }
}
