using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using AddressProvider.OutlookAddressProvider.ViewModels;
using JalneTro.Core.Interfaces;
using JalneTro.Shared.Contact;
using Microsoft.Practices.Prism.Logging;
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;
using Xunit;
using ContactItem = JalneTro.Shared.Contact.ContactItem;

namespace AddressProvider.OutlookAddressProvider.Tests
{
    /// <summary>
    /// The provider class itself does not load under Mono (its explicit IAddressSearchProvider.Icon names WPF's
    /// BitmapSource), so its search runs here as SearchRequest does it on a contact folder: the view model's query,
    /// Restrict on the selected address book's folder, the conversion with the embedded stylesheet. The address books
    /// and distribution lists run through the IAddressbookProvider export as the recipient dialog (058) uses it.
    /// Outlook is the NetOffice stand-in, with contacts and address books made here.
    /// </summary>
    public class OutlookAddressProviderTests : IDisposable
    {
        private readonly Application outlook = new Application();
        private readonly MAPIFolder contacts;

        public OutlookAddressProviderTests()
        {
            var session = outlook.Session;
            contacts = session.GetDefaultFolder(OlDefaultFolders.olFolderContacts);
            contacts.ShowAsOutlookAB = true;
            var customers = new MAPIFolder(session) { Name = "Kunden", DefaultItemType = OlItemType.olContactItem, ShowAsOutlookAB = true };
            contacts.Folders.InnerList.Add(customers);
            contacts.Folders.InnerList.Add(new MAPIFolder(session) { Name = "Archiv", DefaultItemType = OlItemType.olContactItem, ShowAsOutlookAB = true });
            session.AddressLists.InnerList.Add(new AddressList { ID = "contacts", Name = "Kontakte", ContactsFolder = contacts });
            var directory = new AddressList { ID = "gal", Name = "Globale Adressliste" };
            directory.AddressEntries.InnerList.Add(new AddressEntry { ID = "ex1", Name = "Hans Muster", Type = "EX" });
            session.AddressLists.InnerList.Add(directory);
            session.AddressLists.InnerList.Add(new AddressList { ID = "empty", Name = "Leer" });

            AddContact(contacts, "Hans", "Muster", "Muster AG", "Bahnhofstrasse 1", "8001", "Zürich", "hans@muster.ch");
            AddContact(contacts, "Anna", "Muster", "", "Marktgasse 5", "3011", "Bern", "anna@muster.ch");
            AddContact(contacts, "Peter", "Keller", "Keller GmbH", "Rheinweg 3", "4058", "Basel", "peter@keller.ch");
            AddContact(customers, "Eva", "Meier", "Meier AG", "Seestrasse 9", "6003", "Luzern", "eva@meier.ch");
        }

        public void Dispose() => outlook.Dispose();

        private void AddContact(MAPIFolder folder, string firstName, string lastName, string company, string street, string zip, string city, string email)
        {
            folder.Items.InnerList.Add(new _ContactItem(outlook)
            {
                FirstName = firstName, LastName = lastName, CompanyName = company, BusinessAddressStreet = street,
                BusinessAddressPostalCode = zip, BusinessAddressCity = city, Email1Address = email
            });
        }

        private static List<IAddressbook> Addressbooks()
        {
            var container = new CompositionContainer(new TypeCatalog(typeof(OutlookAddressbookProvider)));
            container.ComposeExportedValue<ILoggerFacade>(new TraceLogger());
            var provider = container.GetExportedValue<IAddressbookProvider>();
            provider.AllowPublicAddressBooks = false;
            provider.InitializeAddressbooks();
            return provider.Addressbooks.ToList();
        }

        /// <summary>SearchRequest on a contact folder: the mask's query restricts the folder's items, which are converted.</summary>
        private static List<ContactItem> Search(IAddressbook addressbook, Action<SearchMaskViewModel> fill)
        {
            var viewModel = (SearchMaskViewModel)FormatterServices.GetUninitializedObject(typeof(SearchMaskViewModel));
            fill(viewModel);
            var query = (string)typeof(SearchMaskViewModel).GetMethod("BuildQuery", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(viewModel, null);
            var items = ((Addressbook)addressbook).Current.Items.Restrict(query);
            return ContactUtil.Convert(items.OfType<_ContactItem>()).ContactItems;
        }

        [Fact]
        public void TheProviderListsTheContactFoldersWithContactsAndTheFilledAddressLists()
        {
            var addressbooks = Addressbooks();

            Assert.Equal(new[] { "Contacts", "Kunden", "Globale Adressliste" }, addressbooks.Select(a => a.Name));
            Assert.True(addressbooks[0].IsMapiFolder && addressbooks[0].IsWritable && addressbooks[0].IsLocal);
            Assert.False(addressbooks[2].IsMapiFolder || addressbooks[2].IsWritable);
        }

        [Fact]
        public void SearchFindsTheContactsWhoseFieldsStartWithTheCriteriaMappedToContacts()
        {
            var contactFolder = Addressbooks()[0];

            var found = Search(contactFolder, mask => mask.LastName = "muster");

            Assert.Equal(new[] { "Hans", "Anna" }, found.Select(c => c.Person.FirstName));
            var hans = found[0];
            Assert.Equal(AddressTypEnum.CompanyAndPersonData, hans.AddressType);
            Assert.Equal(AddressTypEnum.PersonData, found[1].AddressType);
            Assert.Equal(new[] { "Muster", "Muster AG", "Bahnhofstrasse 1", "8001", "Zürich", "hans@muster.ch" },
                new[] { hans.Person.LastName, hans.Company.CompanyName.Lines.Single(), hans.Company.Address.Street,
                    hans.Company.Address.City.ZipCode, hans.Company.Address.City.Name, hans.Company.Communication.Single().Value });
            var entryId = contacts.Items.OfType<_ContactItem>().First().EntryID;
            Assert.Equal(new[] { entryId, "outlook" }, new[] { hans.AddressProviderData.Single().Id, hans.AddressProviderData.Single().Name });

            Assert.Equal(new[] { "Anna" }, Search(contactFolder, mask => { mask.LastName = "Muster"; mask.City = "Bern"; }).Select(c => c.Person.FirstName));
            Assert.Empty(Search(contactFolder, mask => mask.FirstName = "Eva"));
        }

        [Fact]
        public void ResolveContactsFindsTheOutlookContactByIdOrByNameAndElseProposesANewOne()
        {
            var contactFolder = Addressbooks()[0];
            var fromOutlook = Search(contactFolder, mask => mask.FirstName = "Peter").Single();
            var sameName = new ContactItem { Person = { FirstName = "Hans", LastName = "Muster" } };
            var unknown = new ContactItem { Person = { FirstName = "Max", LastName = "Neu" } };

            var conflicts = contactFolder.ResolveContacts(new[] { fromOutlook, sameName, unknown }).ToList();

            Assert.Equal(new[] { ConflictResolutionEnum.UpdateExisting, ConflictResolutionEnum.NeedsDecision, ConflictResolutionEnum.CreateNew },
                conflicts.Select(c => c.Proposal).ToArray());
            Assert.Equal(new[] { "Peter", "Hans" }, conflicts.Take(2).Select(c => c.Items.Single().Person.FirstName));
        }

        /// <summary>A provider entry without an id (as OM Creativ writes it) does not match every contact saved from that provider.</summary>
        [Fact]
        public void ResolveContactsDoesNotMatchByAProviderNameAlone()
        {
            var saved = contacts.Items.OfType<_ContactItem>().Last();
            saved.UserProperties.Add("JalneTro-AddressProviderDataID", OlUserPropertyType.olText).Value = "";
            saved.UserProperties.Add("JalneTro-AddressProviderDataName", OlUserPropertyType.olText).Value = "OM Creativ";
            var unknown = new ContactItem { Person = { FirstName = "Max", LastName = "Neu" }, AddressProviderData = { new AddressProviderData { Name = "OM Creativ" } } };

            Assert.Equal(ConflictResolutionEnum.CreateNew, Addressbooks()[0].ResolveContacts(new[] { unknown }).Single().Proposal);
        }

        [Fact]
        public void SavingANonWritableFolderBookRemovesAllItsItems()
        {
            new Addressbook(contacts.EntryID, contacts.StoreID, contacts.Name, false, true, new TraceLogger()).Save();

            Assert.Empty(contacts.Items);
        }

        [Fact]
        public void ADistributionListSavedWithContactsListsThemAndCanBeRenamedDeletedAndMadeAgain()
        {
            var contactFolder = Addressbooks()[0];
            var list = contactFolder.CreateDistributionList("Team");
            var newcomer = new ContactItem
            {
                AddressType = AddressTypEnum.PersonData,
                Person = { FirstName = "Max", LastName = "Neu" },
                Company = { Communication = { new CompanyCommunication { Type = CompanyCommunicationTypeEnum.Email_direct, Value = "max@neu.ch" } } }
            };
            var recipients = Search(contactFolder, mask => mask.LastName = "Muster").Concat(new[] { newcomer }).ToList();

            list.Save(recipients, list.ResolveContacts(recipients).ToList());

            var saved = contactFolder.GetDistributionList().Single();
            Assert.Equal("Team", saved.Name);
            Assert.Equal(new[] { "Hans Muster hans@muster.ch", "Anna Muster anna@muster.ch", "Max Neu max@neu.ch" },
                saved.GetContactList().Select(c => $"{c.Person.FirstName} {c.Person.LastName} {c.Company.Communication.First().Value}"));
            Assert.Equal(new[] { "Max" }, Search(contactFolder, mask => mask.LastName = "Neu").Select(c => c.Person.FirstName));

            saved.Rename("Projekt");
            Assert.Equal("Projekt", contactFolder.GetDistributionList().Single().Name);
            saved.Delete();
            Assert.Empty(contactFolder.GetDistributionList());
            saved.Validate();
            Assert.Equal("Projekt", contactFolder.GetDistributionList().Single().Name);
        }
    }
}
