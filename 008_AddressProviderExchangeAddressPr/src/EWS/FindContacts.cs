/*
 * Reads Exchange contacts and turns them into XML through the EWS Managed API. A caller gets a
 * configured service from GetService, which can also register the server host so its certificate
 * errors are accepted. It then lists folders with GetContactFolders, loads each folder's contacts
 * with FindContactsInSpecificFolder and passes them to SerializeContactsToXML, which relies on
 * XmlHelper.ToXml. The accepted-host set is static, shared by all instances and threads, guarded
 * by a lock, and nothing here removes entries from it. IsServerAvailable is a separate
 * reachability probe.
 */
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;
using _SFFilter = Microsoft.Exchange.WebServices.Data.SearchFilter;

namespace AddressProvider.ExchangeAddressProvider.EWS
{
    public class FindContacts
    {
        private bool IgnoreSSLErrors { get; set; }

        public FindContacts(bool ignoreSSLErrors)
        {
            IgnoreSSLErrors = ignoreSSLErrors;
        }

        public ExchangeService GetService(string serviceUrl)
        {
            var service = LocalExchangeService.Service;
            // new Uri throws for a relative or malformed URL before any host is registered.
            service.Url = new Uri(serviceUrl);

            if (IgnoreSSLErrors)
            {
                // The validation callback can run on other threads, so every read and write of the
                // static set goes through this lock.
                lock (IgnoredSslHosts)
                {
                    IgnoredSslHosts.Add(service.Url.Host);
                }
                // Removing before adding keeps the handler attached once however often GetService
                // runs. ServicePointManager is process-wide, so the handler applies to every
                // request in the process, not only this service's.
                System.Net.ServicePointManager.ServerCertificateValidationCallback -= ValidateIgnoredHostCertificate;
                System.Net.ServicePointManager.ServerCertificateValidationCallback += ValidateIgnoredHostCertificate;
            }

            return service;
        }

        private static readonly HashSet<string> IgnoredSslHosts = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Accepts a certificate that validated without errors, or any certificate on an
        /// HttpWebRequest whose host GetService registered. For example, a name mismatch on
        /// registered host 'mail' returns true, while the same error on an unregistered host, or
        /// with a sender of another type, returns false.
        /// </summary>
        private static bool ValidateIgnoredHostCertificate(object sender, X509Certificate cert, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors == System.Net.Security.SslPolicyErrors.None)
            {
                return true;
            }
            var request = sender as System.Net.HttpWebRequest;
            if (request == null)
            {
                return false;
            }
            lock (IgnoredSslHosts)
            {
                return IgnoredSslHosts.Contains(request.RequestUri.Host);
            }
        }

        /// <summary>
        /// Binds the folder once just to read TotalCount, and returns an empty list for an empty
        /// folder without searching. Only one FindItems call is made, with a page of at most 1000,
        /// so a folder of 2500 contacts yields the first 1000 matches. Cast requires every found
        /// item to be a Contact; any other item type throws InvalidCastException.
        /// </summary>
        public List<Contact> FindContactsInSpecificFolder(ExchangeService service, _SFFilter.SearchFilterCollection searchFilter, ContactsFolder conFolder)
        {
            var fvSize = ContactsFolder.Bind(
                    service,
                    conFolder.Id,
                    new PropertySet(
                        BasePropertySet.IdOnly,
                        FolderSchema.TotalCount))
                    .TotalCount;

            if (fvSize < 1)
            {
                return new List<Contact>();
            }

            var iv = new ItemView(fvSize < 1000 ? fvSize : 1000);
            var extPropNames = GetAllExtendedPropertyNames();
            var extPropDef = new List<ExtendedPropertyDefinition>();

            foreach (var name in extPropNames)
            {
                // Each name becomes a string-typed named property in the PublicStrings set, e.g.
                // 'Greeting' is requested as 'JalneTro-Greeting'; XmlHelper writes the values
                // under these prefixed names.
                extPropDef.Add(new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "JalneTro-" + name, MapiPropertyType.String));
            }

            // Requesting the definitions here is what fills each contact's ExtendedProperties,
            // which XmlHelper serializes later.
            iv.PropertySet = new PropertySet(BasePropertySet.FirstClassProperties, extPropDef);            
            return service.FindItems(conFolder.Id, searchFilter, iv).Cast<Contact>().ToList();
        }

        private List<string> GetAllExtendedPropertyNames()
        {
            return new List<string>
            {
                "CompanyNameSupplement",
                "BusinessLanguage",
                "BusinessFaxNumber",
                "CompanyMainFaxNumber",
                "SecondName",
                "SalutationShort",
                "Salutation",
                "Greeting",
                "PersonalLanguage",
                "AddressProviderDataID",
                "AddressProviderDataName",
                "AddressProviderDataUpdated",
                "AddressProviderDataPublished",
                "AddressProviderDataLabel",
                "AddressProviderDataLabelType",
                "AddressProviderDataLink",
                "ContactViewOptionsSelectedAddress",
                "ContactViewOptionsAddressingType",
                "ContactViewOptionsShowProviderLayout",
                "ContactViewOptionsPersonOverFirm",
                "ContactViewOptionsCountryView",
                "ContactViewOptionsCountryCodeView",
                "ContactViewOptionsSalutationView",
                "ContactViewOptionsSalutationSeparatetLine",
                "ContactViewOptionsSecondNameView",
                "ContactViewOptionsPositionView",
                "HomeAddressCareOf",
                "HomeAddressApartment",
                "HomeAddressFloor",
                "HomeAddressPostOfficeBoxCity",
                "HomeAddressPostOfficeBoxCityZipCode",
                "HomeAddressCountryText",
                "BusinessAddressCareOf",
                "BusinessAddressApartment",
                "BusinessAddressFloor",
                "BusinessAddressPostOfficeBoxCity",
                "BusinessAddressPostOfficeBoxCityZipCode",
                "BusinessAddressCountryText"
            };
        }

        /// <summary>
        /// Own-mailbox folders come first and public ones are appended after them.
        /// </summary>
        public List<ContactsFolder> GetContactFolders(ExchangeService service)
        {
            var allOwnContactFolders = GetAllOwnContactFolders(service);
            var allGlobalContactFolders = GetAllGlobalContactFolders(service);
            allOwnContactFolders.AddRange(allGlobalContactFolders);
            return allOwnContactFolders;
        }

        private static List<ContactsFolder> GetAllOwnContactFolders(ExchangeService service)
        {
            // Deep search from the mailbox root, limited to folders holding at least one item, so
            // empty own contact folders are left out.
            return GetContactFolders(service, FolderTraversal.Deep, WellKnownFolderName.Root, new _SFFilter.IsGreaterThan(FolderSchema.TotalCount, 0), new List<ContactsFolder>(), 0);
        }

        private static List<ContactsFolder> GetAllGlobalContactFolders(ExchangeService service)
        {
            // Only direct children of the public folders root are searched, with no item-count
            // filter, so empty public contact folders are included.
            return GetContactFolders(service, FolderTraversal.Shallow, WellKnownFolderName.PublicFoldersRoot, null, new List<ContactsFolder>(), 0);
        }

        /// <summary>
        /// Fetches pages of 100 folders and recurses with the server's next offset into the same
        /// list, so the recursive return value is not needed. Any exception ends the walk and
        /// returns what was gathered: a failure on page two keeps page one's folders, and a failed
        /// first call returns the list as passed in. Non-contact folders are dropped.
        /// </summary>
        private static List<ContactsFolder> GetContactFolders(ExchangeService service, FolderTraversal folderTraversal, WellKnownFolderName wellKnownFolderName, _SFFilter searchFilter, List<ContactsFolder> contactsfolders, int offset)
        {
            try
            {
                FolderView fview = new FolderView(100, offset);
                fview.Traversal = folderTraversal;

                FindFoldersResults fResults = service.FindFolders(wellKnownFolderName, searchFilter, fview);

                foreach (Folder folder in fResults)
                {
                    if (folder is ContactsFolder)
                    {
                        contactsfolders.Add(folder as ContactsFolder);
                    }
                }
                if (fResults.MoreAvailable)
                {
                    if (fResults.NextPageOffset != null)
                    {
                        GetContactFolders(service, folderTraversal, wellKnownFolderName, searchFilter, contactsfolders, (int)fResults.NextPageOffset);
                    }
                }
                return contactsfolders;
            }
            catch
            {
                return contactsfolders;
            }
        }

        /// <summary>
        /// Probes with a small deep folder search; any exception, from connection or credentials
        /// alike, is traced as a warning and reported as false.
        /// </summary>
        public bool IsServerAvailable(ExchangeService service)
        {
            try
            {
                service.FindFolders(WellKnownFolderName.Root, new FolderView(10) { Traversal = FolderTraversal.Deep });
                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("ExchangeAddressProvider error: {0}", ex.ToString());
                return false;
            }
        }

        public XDocument SerializeContactsToXML(List<Contact> contacts, ExchangeService service)
        {
            var contactsXDocument = new XDocument(new XElement("Contacts"));
            foreach (var contact in contacts)
            {
                var cgXML = XmlHelper.ToXml(contact, service);
                var itemXML = new XDocument(new XElement("Contact"));
                itemXML.Root.Add(cgXML.Root.Elements());
                contactsXDocument.Root.Add(itemXML.Root);
            }

            return contactsXDocument;
        }
    }
}
