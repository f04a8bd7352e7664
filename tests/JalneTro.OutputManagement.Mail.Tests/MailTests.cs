using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.XPath;
using DocumentFormat.OpenXml.Packaging;
using JalneTro.Core.DialogService;
using JalneTro.Core.Repository;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Helpers;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.PipelineComponents;
using JalneTro.OutputManagement.Mail.ViewModel;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;

namespace JalneTro.OutputManagement.Mail.Tests
{
    /// <summary>
    /// The mail itself (dialog, Word export, Outlook item) goes through WPF types that Mono cannot load,
    /// so these tests drive the module's command handling and the naming rules beneath the dialog.
    /// </summary>
    public class MailTests
    {
        private const string Group = @"<RecipientGroup domains='*'>
              <Subject><Binding>//w:body/w:p[1]//w:t</Binding><DraftAddition type='suffix'> (draft)</DraftAddition></Subject>
              <Attachment>
                <Text saved='true'><Language lcid='1031'>Brief</Language><Language lcid='1036'>Lettre</Language></Text>
                <Text saved='false'><Binding>//w:body/w:p[1]//w:t</Binding></Text>
                <DraftAddition type='prefix'><Language lcid='1031'>Entwurf_</Language></DraftAddition>
              </Attachment>
              <Link><Text>Offer</Text><Path>out</Path></Link>
            </RecipientGroup>";

        /// <summary>The module as the client composes it, its dialog service and repository imported.</summary>
        private static MailModule Module()
        {
            var container = new CompositionContainer(new TypeCatalog(typeof(MailModule)));
            container.ComposeExportedValue<IDialogService>(null);
            container.ComposeExportedValue<IRepositoryProxy>(null);
            return (MailModule)container.GetExportedValues<IFunctionModule>().Single();
        }

        /// <summary>The test document as Flat OPC, as the module hands it to the dialog.</summary>
        private static XDocument Xml()
        {
            using (var document = WordprocessingDocument.Open(new MemoryStream(ClientPipeline.Docx()), false))
                return document.Package.OpcToFlatOpc();
        }

        [Theory]
        [InlineData("InitialData")]
        [InlineData(null)]
        public void CommandsOtherThanSendEmailLeaveTheDocument(string command)
        {
            var module = Module();
            var docx = ClientPipeline.Docx();
            var chain = new CreationChain(PipelineVersion.V2) { SourceTemplate = new TemplateData(null, null, "root", new ContentContainer(docx, "Word Template")) };
            chain.Steps.Add(new DocumentFunctionStep(module, null));
            var context = new CreationContext(chain.SourceTemplate, chain.Version);
            context.AddService<IDocumentFunctionArgs>(new DocumentFunctionArgs { Commands = command == null ? null : new[] { command } });
            context.AddService<DocumentFunctionSettings>(new DocumentFunctionSettings());

            chain.Execute(context);

            Assert.Equal(ExecutionResultType.OK, context.Result.GetResultType(true));
            Assert.Equal(docx, context.ResultData.Data.GetCurrentTemplateData<byte[]>());
        }

        [Fact]
        public void TheDefaultConfigurationFitsTheSchemaAndNamesTheAttachmentAfterTheDocument()
        {
            var module = Module();
            var schemas = new XmlSchemaSet();
            schemas.Add(null, XmlReader.Create(new StringReader(module.ConfigurationSchema)));
            var configuration = XDocument.Parse(module.DefaultConfiguration);
            configuration.Validate(schemas, (sender, e) => Assert.True(false, e.Message));

            var group = configuration.XPathSelectElement("//RecipientGroup[@domains = '*']");
            var attachment = AttachmentItem.Types.Single(t => t.TypeName == group.Element("EmbeddedType").Value);
            var fileName = MailModule.ExtractFileName(attachment, group.Element("Extension").Value, group, true, Path.Combine("docs", "Letter.docx"), 1031, false, Xml());

            Assert.Equal("Letter.pdf", fileName);
            Assert.Equal(string.Empty, MailModule.GetSubject(group.Element("Subject"), Xml(), true, 1031, true));
        }

        [Theory]
        [InlineData("Attachment", true, 1031, false, "Brief.pdf")]
        [InlineData("Attachment", true, 1031, true, "Entwurf_Brief.pdf")]
        [InlineData("Attachment", true, 1036, true, "Lettre.pdf")]       // no draft text in this language
        [InlineData("Attachment", false, 1031, false, "Hello.pdf")]      // unsaved: the name bound to the document
        [InlineData("Attachment", true, 2057, false, "Letter.pdf")]      // no name in this language: the document's
        [InlineData("Link", true, 1031, false, "out/Offer.pdf")]
        public void TheFileNameFollowsTheGroupTheLanguageTheSaveStateAndTheDraftMode(string type, bool saved, int lcid, bool draft, string expected)
        {
            var attachment = AttachmentItem.Types.Single(t => t.TypeName == type);

            var fileName = MailModule.ExtractFileName(attachment, ".pdf", XElement.Parse(Group), saved, Path.Combine("docs", "Letter.docx"), lcid, draft, Xml());

            Assert.Equal(expected.Replace('/', Path.DirectorySeparatorChar), fileName);
        }

        [Fact]
        public void EachRecipientGroupNamesTheAttachmentByItsOwnConfigurationAndMayLackASubject()
        {
            var configuration = XDocument.Parse("<Configuration>" + Group + "<RecipientGroup domains='example.org'><Attachment><Text>Rechnung</Text></Attachment></RecipientGroup></Configuration>");
            var group = configuration.XPathSelectElement("//RecipientGroup[@domains = 'example.org']");
            var attachment = AttachmentItem.Types.Single(t => t.TypeName == "Attachment");

            Assert.Equal("Rechnung.pdf", MailModule.ExtractFileName(attachment, ".pdf", group, true, Path.Combine("docs", "Letter.docx"), 1031, false, Xml()));
            Assert.Equal(string.Empty, MailModule.GetSubject(group.XPathSelectElement(".//Subject"), Xml(), false, 1031, true));
        }

        [Theory]
        [InlineData(false, "Hello")]
        [InlineData(true, "Hello (draft)")]
        public void TheSubjectIsBoundToTheDocumentWithTheDraftAddition(bool draft, string expected)
        {
            var subject = XElement.Parse(Group).Element("Subject");

            Assert.Equal(expected, MailModule.GetSubject(subject, Xml(), draft, 1031, true));
        }
    }
}
