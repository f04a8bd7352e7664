using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using JalneTro.Core.DialogService;
using JalneTro.Core.Interfaces;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.PipelineComponents;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using Microsoft.Practices.ServiceLocation;
using Xunit;
using Configuration = JalneTro.Shared.DocumentFunction.Configuration;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace JalneTro.RecipientAddresses.Tests
{
    /// <summary>
    /// Mono cannot load the dialog's view model, the address providers (or a double of them) nor the converter that
    /// fills the contact section: they name WPF types. The tests drive the module's steps that run without them.
    /// </summary>
    public class RecipientAddressesTests
    {
        /// <summary>An address provider's storage: writes the ids of its contacts and of the selected one as its own part.</summary>
        private class Storage : IAddressSearchProviderStorage
        {
            public string UniqueName => "Test";
            public Guid Id => Guid.Empty;

            public void Store(ContactItem currentContact, List<ContactItem> contacts, Func<string, MemoryStream, bool> updatePartFunction)
            {
                var xml = new XElement(XName.Get("Test", "urn:test"), new XAttribute("selected", currentContact?.Id ?? ""), contacts.Select(c => new XElement(XName.Get("Contact", "urn:test"), c.Id)));
                updatePartFunction("urn:test", new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml.ToString())));
            }
        }

        private class Locator : ServiceLocatorImplBase
        {
            protected override object DoGetInstance(Type serviceType, string key) => throw new NotSupportedException(serviceType.Name);

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => serviceType == typeof(IAddressSearchProviderStorage) ? new object[] { new Storage() } : new object[0];
        }

        private static ContactItem Contact(string id, string lastName, bool selected = false, bool stored = false)
        {
            var contact = new ContactItem { Id = id, Selected = selected, AddressType = AddressTypEnum.PersonData };
            contact.Person.LastName = lastName;
            if (stored)
                contact.AddressProviderData.Add(new AddressProviderData { Name = "Test" });
            return contact;
        }

        private static byte[] ClientDocx()
        {
            using (var stream = new MemoryStream())
            {
                using (var document = WordprocessingDocument.Create(stream, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                    document.AddMainDocumentPart().Document = new W.Document(new W.Body(new W.Paragraph(new W.Run(new W.Text("Hello")))));
                return stream.ToArray();
            }
        }

        /// <summary>Runs the module as the client composes it, in one document-function step over a .docx that holds the given contacts.</summary>
        private static (ExecutionResult Result, ICustomXmlStore Store) Run(string command, IEnumerable<ContactItem> contacts)
        {
            ServiceLocator.SetLocatorProvider(() => new Locator());
            var container = new WordProcessingDocContainer(ClientDocx());
            var contactsPart = new JalneTroContactsPart();
            contactsPart.Contacts.AddRange(contacts);
            container.UpdateOrCreateCustomXmlPart(contactsPart);

            var composition = new CompositionContainer(new TypeCatalog(typeof(RecipientAddressesModule)));
            composition.ComposeExportedValue<IDialogService>(null);
            var module = (IDocumentFunction)composition.GetExportedValues<IFunctionModule>().Single();
            var chain = new CreationChain(PipelineVersion.V2) { SourceTemplate = new TemplateData(null, null, "root", new ContentContainer(container.ToArray(), "Word Template")) };
            chain.Steps.Add(new DocumentFunctionStep(module, null));
            var context = new CreationContext(chain.SourceTemplate, chain.Version);
            context.AddService<IDocumentFunctionArgs>(new DocumentFunctionArgs { Commands = new[] { command } });
            context.AddService<DocumentFunctionSettings>(new DocumentFunctionSettings());
            chain.Execute(context);
            return (context.Result, context.ResultData.Data.GetCurrentTemplateData<ICustomXmlStore>());
        }

        private static T Private<T>(string method, object target, params object[] arguments) =>
            (T)typeof(RecipientAddressesModule).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance).Invoke(target, arguments);

        [Theory]
        [InlineData("NextRecipientAddressAction", "3")]      // the last one has no next
        [InlineData("PreviousRecipientAddressAction", "1")]  // the first one has no previous
        [InlineData("NextRecipientAddressAction", null)]     // without a selected contact there is neither
        [InlineData("PreviousRecipientAddressAction", null)]
        public void AStepPastTheEndOfTheListIsCancelledAndChangesNothing(string command, string selected)
        {
            var (result, store) = Run(command, new[] { "1", "2", "3" }.Select(id => Contact(id, "Muster", id == selected)));

            // The cancel is what ends the per-contact loop of a multi-letter.
            Assert.True(result.IsCancelled);
            Assert.Equal(selected, store.GetCustomXmlPart<JalneTroContactsPart>().Contacts.SingleOrDefault(c => c.Selected)?.Id);
            Assert.False(store.HasCustomXmlPart("urn:test"));
        }

        [Fact]
        public void EachAddressProviderStoresOnlyItsContactsWithTheSelectedOne()
        {
            var container = new WordProcessingDocContainer(ClientDocx());
            var contacts = new JalneTroContactsPart();
            contacts.Contacts.AddRange(new[] { Contact("1", "Muster", stored: true), Contact("2", "Vogel", true), Contact("3", "Meier", stored: true) });
            ServiceLocator.SetLocatorProvider(() => new Locator());

            Private<object>("UpdateAddressProviderParts", new RecipientAddressesModule(), container, contacts);

            // Contact 2 carries no data of the provider: it is neither stored nor selected for it.
            var part = container.GetCustomXmlPart("urn:test").Root;
            Assert.Equal(new[] { "1", "3" }, part.Elements().Select(e => e.Value));
            Assert.Equal("", part.Attribute("selected").Value);
        }

        [Fact]
        public void OnlyTheTopLevelAddressProvidersOfTheConfigurationAreOffered()
        {
            // A provider may wrap another one in its own configuration; that one is not offered by itself.
            var configuration = new Configuration { Xml = XDocument.Parse(
                "<RecipientAddressesConfiguration><AddressProviders>" +
                "<AddressProvider id='A' active='true'><AddressProvider id='Wrapped' active='true' /></AddressProvider>" +
                "<AddressProvider id='B' active='false' />" +
                "</AddressProviders></RecipientAddressesConfiguration>") };

            var offered = Private<IEnumerable<XElement>>("GetAddressProviderConfigurations", null, configuration);

            Assert.Equal(new[] { "A", "B" }, offered.Select(x => (string)x.Attribute("id")));
        }

        [Theory]
        [InlineData("<AddressingTypes> An ;Kopie; Blindkopie </AddressingTypes>", "An|Kopie|Blindkopie")]
        [InlineData("<AddressingTypes>An;Cc</AddressingTypes>", "An|Cc|Bcc")]
        [InlineData("", "An|Cc|Bcc")]
        public void TheDialogTakesThreeAddressingTypesOrTheDefaults(string element, string expected)
        {
            var configuration = new Configuration { Xml = XDocument.Parse($"<RecipientAddressesConfiguration>{element}</RecipientAddressesConfiguration>") };

            Assert.Equal(expected.Split('|'), Private<List<string>>("GetAddressingTypes", null, configuration));
        }

        [Theory]
        [InlineData(AddressTypEnum.CompanyAndPersonData, null, "Nordwind AG Vogel Daniel", "8002 Zürich", "044 111")]
        [InlineData(AddressTypEnum.CompanyData, null, "Nordwind AG", "8002 Zürich", "044 111")]
        [InlineData(AddressTypEnum.PersonData, null, "Vogel Daniel", "8000 Zürich", "079 222")]
        [InlineData(AddressTypEnum.PersonData, "Person/FirstName", "Vogel Daniel", "8000 Zürich", "Daniel")]
        [InlineData(AddressTypEnum.PersonData, "Person/Missing", "Vogel Daniel", "8000 Zürich", "079 222")]
        public void AFoundContactBecomesARowOfTheResultList(AddressTypEnum type, string detailsColumnMapping, string name, string city, string detail)
        {
            var contact = new ContactItem { AddressType = type };
            contact.Company.CompanyName.Lines.Add("Nordwind AG");
            contact.Company.Address.Street = "Gartenstrasse 17";
            contact.Company.Address.City = new City { ZipCode = "8002", Name = "Zürich" };
            contact.Company.Communication.Add(new CompanyCommunication { Type = CompanyCommunicationTypeEnum.Phone_central, Value = "044 111" });
            contact.Person.LastName = "Vogel";
            contact.Person.FirstName = "Daniel";
            contact.Person.Address.PostOfficeBoxCity = new City { ZipCode = "8000", Name = "Zürich" };  // no street city: the post office box's is shown
            contact.Person.Communication.Add(new PersonCommunication { Type = PersonCommunicationTypeEnum.Phone_direct, Value = "079 222" });

            var row = new ViewModel.ContactListItem(contact, new List<string> { "An", "Cc", "Bcc" }, detailsColumnMapping);

            Assert.Equal((name, city, detail), (row.Name, row.City, row.Detail));
        }

        [Fact]
        public void ContactConflictsAreResolvedOnceEachHasItsResolution()
        {
            // As 081 proposes them: one contact to create, one matching two existing contacts still open.
            var conflicts = new[] { ConflictResolutionEnum.CreateNew, ConflictResolutionEnum.None }
                .Select(r => new ContactConflict(Contact("1", "Muster")) { Resolution = r, Items = { Contact("2", "Muster"), Contact("3", "Muster") } });
            var viewModel = new ViewModel.ContactConflictResolveViewModel(conflicts);
            var open = viewModel.ContactConflicts[1];

            Assert.False(viewModel.ConflictsResolved);
            open.Resolution = ConflictResolutionEnum.NeedsDecision;
            Assert.False(viewModel.ConflictsResolved);

            // What the view sets on "update existing" with one of the conflict's existing contacts.
            open.SelectedItem = open.Items[1];
            open.Resolution = ConflictResolutionEnum.UpdateExisting;
            Assert.True(viewModel.ConflictsResolved);
        }
    }
}
