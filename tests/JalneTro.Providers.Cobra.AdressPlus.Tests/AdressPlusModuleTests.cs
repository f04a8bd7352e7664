using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Xsl;
using DocumentFormat.OpenXml.CustomProperties;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.VariantTypes;
using DocumentFormat.OpenXml.Wordprocessing;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Document;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;

namespace JalneTro.Providers.Cobra.AdressPlus.Tests
{
    public class AdressPlusModuleTests
    {
        /// <summary>A .docx whose custom document properties are the Cobra fields, as cobra Adress PLUS leaves them.</summary>
        private static byte[] Docx(params (string Name, string Value)[] properties)
        {
            using (var stream = new MemoryStream())
            {
                using (var document = WordprocessingDocument.Create(stream, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                {
                    document.AddMainDocumentPart().Document = new Document(new Body(new Paragraph(new Run(new Text("Hello")))));
                    document.AddCustomFilePropertiesPart().Properties = new Properties(properties.Select((p, i) =>
                        new CustomDocumentProperty(new VTLPWSTR(p.Value)) { FormatId = "{D5CDD505-2E9C-101B-9397-08002B2CF9AE}", PropertyId = i + 2, Name = p.Name }));
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// The conversion of GenerateDocument as DoWork runs it: the module's embedded stylesheet over the custom
        /// properties of the current template data, deserialized into a contact list. (The step after it, the
        /// contact section, goes through a WPF converter that Mono cannot load.)
        /// </summary>
        private static ContactList Contacts(byte[] docx)
        {
            var assembly = typeof(AdressPlusModule).Assembly;
            var xslt = new XslCompiledTransform();
            xslt.SafeLoadWithEmbeddedImportFiles(XDocument.Load(assembly.GetManifestResourceStream(assembly.GetName().Name + ".Stylesheet.CobraToJalneTro.xsl")).CreateReader());
            var container = new ContentContainer(docx, "Word Template").GetCurrentTemplateData<WordProcessingDocContainer>();
            var writer = new StringWriter();
            xslt.Transform(XDocument.Parse(container.Document.CustomFilePropertiesPart.Properties.OuterXml).CreateReader(), new XsltArgumentList(), writer);
            return XmlHelper.DeserializeNotStrict<ContactList>(writer.ToString());
        }

        [Fact]
        public void TheCobraFieldsOfTheDocumentBecomeItsContact()
        {
            var contact = Contacts(Docx(("CompanyName", "Muster AG"), ("LastName", "Vogel"), ("FirstName", "Daniel"), ("Street", "Gartenstrasse 17"),
                ("Zip", "8002"), ("City", "Zürich"), ("CountryCode", "CH"), ("EmailBusinessDirect", "d.vogel@muster.ch"))).ContactItems.Single();

            Assert.Equal(AddressTypEnum.CompanyAndPersonData, contact.AddressType);
            Assert.Equal("Muster AG", contact.Company.CompanyName.Lines.Single());
            Assert.Equal(("Daniel", "Vogel"), (contact.Person.FirstName, contact.Person.LastName));
            Assert.Equal(("Gartenstrasse 17", "8002", "Zürich", "CH"),
                (contact.Person.Address.Street, contact.Person.Address.City.ZipCode, contact.Person.Address.City.Name, contact.Person.Address.Country.ShortCode));
            Assert.Equal("Zürich", contact.Company.Address.City.Name);
            Assert.Equal(PersonCommunicationTypeEnum.Email_direct, contact.Person.Communication.Single().Type);
        }

        [Theory]
        [InlineData("CompanyName", AddressTypEnum.CompanyData)]
        [InlineData("LastName", AddressTypEnum.PersonData)]
        [InlineData("Remark", null)] // no Cobra name: no contact
        public void TheNamesGiveTheKindOfContact(string field, AddressTypEnum? expected)
        {
            var contacts = Contacts(Docx((field, "Muster")));

            Assert.Equal(expected, contacts.ContactItems.SingleOrDefault()?.AddressType);
        }

        [Fact]
        public void TheModuleIsExportedAndLeavesOtherCommandsAlone()
        {
            // The client's own module register finds it under its name; InitialData is not its command.
            var context = ClientPipeline.Run(null);

            Assert.Equal(ExecutionResultType.OK, context.Result.GetResultType(true));
            Assert.False(ClientPipeline.Store(context).HasCustomXmlPart<JalneTroDocumentPart>());
            Assert.Equal(new[] { "JalneTro.Shared.DocumentFunction.IFunctionModule:AddressPlus", "Microsoft.Practices.Prism.Modularity.IModule:AddressPlus" }, ClientPipeline.Exports);
        }
    }
}
