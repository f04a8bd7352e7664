using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using JalneTro.AddressCover.ViewModel;
using JalneTro.Core.DialogService;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.PipelineComponents;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;
using Configuration = JalneTro.Shared.DocumentFunction.Configuration;
using IMetaTemplate = JalneTro.DocumentEngine.Pipeline.TemplatePipeline.IMetaTemplate;
using Template = JalneTro.Core.JalneTroService.Template;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace JalneTro.AddressCover.Tests
{
    /// <summary>
    /// "EditAddressCover" opens the WPF dialog, which Mono cannot load; the cover building the other commands do,
    /// and what the dialog is given, run here.
    /// </summary>
    public class AddressCoverTests
    {
        static AddressCoverTests() => WpfPlaceholders.Register();

        private static readonly Guid ModuleId = Guid.Parse("084DD611-7B3C-41C3-BE57-67F2EE5FE495");

        private static ContactItem Contact(string firstName, string lastName)
        {
            var contact = new ContactItem("CH");
            contact.ContactViewOptions.AddressType = AddressTypeEnum.Private;
            contact.Person.FirstName = firstName;
            contact.Person.LastName = lastName;
            contact.Person.Address.Street = "Bahnhofstrasse 1";
            contact.Person.Address.City = new City { ZipCode = "9000", Name = "St. Gallen" };
            return contact;
        }

        /// <summary>A one-page cover whose text is bound to the first cover's address, with the document part (and an earlier Covers section) and the recipients.</summary>
        private static byte[] Cover(string existingCovers, ContactItem[] contacts)
        {
            byte[] docx;
            using (var stream = new MemoryStream())
            {
                using (var document = WordprocessingDocument.Create(stream, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                    document.AddMainDocumentPart().Document = new W.Document(new W.Body(
                        new W.SdtBlock(
                            new W.SdtProperties(new W.SdtId { Val = 1 }, new W.DataBinding { XPath = "/DataModel/Covers/NodeGroup/Text[@id='Cover_0.Person.Anschrift']", StoreItemId = "{00000000-0000-0000-0000-000000000001}" }),
                            new W.SdtContentBlock(new W.Paragraph(new W.Run(new W.Text("Address"))))),
                        new W.SectionProperties()));
                docx = stream.ToArray();
            }
            var container = new WordProcessingDocContainer(docx);
            container.UpdateOrCreateCustomXmlPart(new JalneTroDocumentPart
            {
                LCID = 1031,
                BindingMode = JalneTroDocumentModeEnum.NewDocument,
                Content = XElement.Parse($"<DataModel>{existingCovers}</DataModel>")
            });
            var contactsPart = new JalneTroContactsPart();
            contactsPart.Contacts.AddRange(contacts);
            container.UpdateOrCreateCustomXmlPart(contactsPart);
            return container.ToArray();
        }

        /// <summary>Runs the module as the client composes it, in one document-function step of a template of the given meta template.</summary>
        private static (ExecutionResult Result, List<CustomDataNodeGroup> Covers, string[] Bindings) Run(string command, IMetaTemplate metaTemplate, string existingCovers, params ContactItem[] contacts)
        {
            var composition = new CompositionContainer(new TypeCatalog(typeof(AddressCoverModule)));
            composition.ComposeExportedValue<IDialogService>(null);
            composition.ComposeExportedValue<IRepositoryProxy>(null);
            var module = (IDocumentFunction)composition.GetExportedValues<IFunctionModule>().Single();
            var chain = new CreationChain(PipelineVersion.V2) { SourceTemplate = new TemplateData(metaTemplate, null, "root", new ContentContainer(Cover(existingCovers, contacts), "Word Template")) };
            chain.Steps.Add(new DocumentFunctionStep(module, null));
            var context = new CreationContext(chain.SourceTemplate, chain.Version);
            context.AddService<IDocumentFunctionArgs>(new DocumentFunctionArgs { Commands = new[] { command } });
            context.AddService<DocumentFunctionSettings>(new DocumentFunctionSettings());
            chain.Execute(context);

            var data = context.ResultData.Data.GetCurrentTemplateData<byte[]>();
            var part = new ContentContainer(data, "Word Template").GetCurrentTemplateData<ICustomXmlStore>().GetCustomXmlPart<JalneTroDocumentPart>();
            part.CreateSections();
            using (var document = WordprocessingDocument.Open(new MemoryStream(data), false))
                return (context.Result, part.Sections.SingleOrDefault(s => s.Name == "Covers")?.DataNodeGroups,
                    document.MainDocumentPart.Document.Body.Descendants<W.DataBinding>().Select(b => b.XPath.Value).ToArray());
        }

        private static string Value(CustomDataNodeGroup cover, string id) => cover.DataNodes.SingleOrDefault(n => n.Id == cover.Id + "." + id)?.GetValue();

        [Fact]
        public void EachRecipientGetsACoverPageBoundToItsAddress()
        {
            var (result, covers, bindings) = Run("InitialData", new WordAddressCoverTemplate(), "", Contact("Hans", "Muster"), Contact("Lena", "Probst"));

            Assert.Equal(ExecutionResultType.OK, result.GetResultType(true));
            Assert.Equal(new[] { "Cover_0", "Cover_1" }, covers.Select(c => c.Id));
            Assert.Equal("Hans Muster\nBahnhofstrasse 1\n9000 St. Gallen", Value(covers[0], "Person.Anschrift"));
            Assert.Equal("Lena Probst\nBahnhofstrasse 1\n9000 St. Gallen", Value(covers[1], "Person.Anschrift"));
            // The page is repeated per recipient, each copy bound to its own cover.
            Assert.Equal(new[] { "Cover_0", "Cover_1" }, bindings.Select(b => b.Substring(b.IndexOf("Cover_"), 7)));
        }

        [Theory]
        [InlineData("", 0, new[] { "" })]  // no recipients: one cover, waiting for them
        [InlineData("<Covers><NodeGroup id='Cover_0' /><NodeGroup id='Cover_1' /><NodeGroup id='Cover_2' /></Covers>", 2, new[] { "Hans", "Hans", "" })]  // a rebuild keeps the pages
        public void ThePageCountStaysWhenCoversExistOrNoRecipientIsThere(string existingCovers, int recipients, string[] firstNames)
        {
            var (_, covers, bindings) = Run("ChangeRecipientAddress", new WordAddressCoverTemplate(), existingCovers, Enumerable.Repeat(0, recipients).Select(_ => Contact("Hans", "Muster")).ToArray());

            Assert.Equal(firstNames, covers.Select(c => Value(c, "Person.FirstName") ?? ""));
            Assert.Single(bindings);
        }

        [Fact]
        public void OutsideAddressCoverTemplatesNoCoversAreBuilt()
        {
            var (result, covers, bindings) = Run("InitialData", new WordTemplate(), "", Contact("Hans", "Muster"), Contact("Lena", "Probst"));

            Assert.Equal(ExecutionResultType.OK, result.GetResultType(true));
            Assert.Null(covers);
            Assert.Single(bindings);
        }

        [Theory]
        [InlineData("<RecipientPreview><DataNode id='Person.LastName' /><DataNode id='Person.Birthday' /><DataNode id='Person.FirstName' /></RecipientPreview>", "Muster\nHans\n")]
        [InlineData("<RecipientPreview><DataNode id='Person.Birthday' /></RecipientPreview>", null)]  // only blank values
        [InlineData("", null)]
        public void TheLabelPreviewListsTheConfiguredNodesThatHaveText(string preview, string expected)
        {
            var contact = Contact("Hans", "Muster");
            var configuration = new Configuration { Xml = XDocument.Parse($"<AddressCoverConfiguration><AddressCoverTemplate>{preview}</AddressCoverTemplate></AddressCoverConfiguration>") };

            typeof(AddressCoverModule).GetMethod("InitializeLabelPreviews", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new[] { contact }, configuration, 1031, false });

            Assert.Equal(expected, contact.LabelPreview);
        }

        /// <summary>The client's repository proxy: answers GetTemplate from its templates by their published id.</summary>
        private class RepositoryProxy : RealProxy
        {
            private readonly Dictionary<Guid, Template> templates;

            public RepositoryProxy(IEnumerable<Template> templates) : base(typeof(IRepositoryProxy)) => this.templates = templates.ToDictionary(t => t.TemplateId);

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                if (call.MethodName != nameof(IRepositoryProxy.GetTemplate))
                    throw new NotSupportedException(call.MethodName);
                templates.TryGetValue(((TemplateIds)call.InArgs[0]).TemplateId.Value, out var template);
                return new ReturnMessage(template, null, 0, call.LogicalCallContext, call);
            }
        }

        private static Template NewTemplate(string name, int language, Guid? documentFunction) => new Template
        {
            TemplateId = Guid.NewGuid(),
            SupportedLanguages = { language },
            LocalizedText = { new TemplateLocalize { Lcid = 1031, Name = name } },
            DocumentFunctions = documentFunction == null ? new List<TemplateDocumentFunction>() : new List<TemplateDocumentFunction> { new TemplateDocumentFunction { DocumentFunctionId = documentFunction.Value, Configuration = "<AddressCoverConfiguration><AddressCoverTemplate /></AddressCoverConfiguration>" } },
        };

        [Fact]
        public void TheDialogOffersTheConfiguredTemplatesThatCanMakeTheDocumentsCovers()
        {
            var good = NewTemplate("Cover C5", 1031, ModuleId);
            var french = NewTemplate("Couverture", 1036, ModuleId);
            var plain = NewTemplate("Letter", 1031, Guid.NewGuid());
            var composition = new CompositionContainer(new TypeCatalog(typeof(AddressCoverModule)));
            composition.ComposeExportedValue<IDialogService>(null);
            composition.ComposeExportedValue((IRepositoryProxy)new RepositoryProxy(new[] { good, french, plain }).GetTransparentProxy());
            var module = composition.GetExportedValues<IFunctionModule>().Single();
            var configuration = new Configuration { Xml = XDocument.Parse("<AddressCoverConfiguration><AddressCoverDialog>" +
                string.Concat(new[] { good.TemplateId, french.TemplateId, plain.TemplateId, Guid.NewGuid() }.Select(id => $"<Template id='{id}' />")) +
                "</AddressCoverDialog></AddressCoverConfiguration>") };
            var result = ExecutionResult.OK();

            var offered = (List<AddressCoverTemplateItem>)module.GetType().GetMethod("ReadAddressCoverTemplates", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(module, new object[] { configuration, result, 1031 });

            // The one in another language, the one without this function and the unknown one are each a warning.
            var item = Assert.Single(offered);
            Assert.Equal((good.TemplateId, "Cover C5"), (item.Id, item.Name));
            Assert.NotNull(item.Configuration.Xml.Root.Element("AddressCoverTemplate"));
            Assert.Equal(3, result.GetMessages(LogMessageType.Warning).Count());
        }
    }
}
