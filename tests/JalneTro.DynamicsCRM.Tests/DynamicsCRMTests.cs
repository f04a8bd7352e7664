using System;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Xml.Linq;
using DynamicsCrmService;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.DynamicsCRM.ViewModel;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using Xunit;
using Configuration = JalneTro.Shared.DocumentFunction.Configuration;
using static JalneTro.Loopback;

namespace JalneTro.DynamicsCRM.Tests
{
    /// <summary>
    /// The upload command shows WPF's wait dialog (and, when configured, the annotation dialog) before it uploads, and
    /// its failures end in a Win32 message box; Mono has neither. So the upload runs as Execute calls it beneath them:
    /// DoUpload with the arguments, the document's bytes and the AnnotationDataBuilder made from the configuration, the
    /// Connect arguments and the document's data part, against the replacement of the organization data service.
    /// (Mono cannot compile Execute at all, as it creates the dialog.)
    /// </summary>
    public class DynamicsCRMTests : IDisposable
    {
        private const string ContactId = "8f3c1a52-6b1e-4c7a-9d21-0a1b2c3d4e01";
        private const string AccountId = "5d7e9f10-2a3b-4c5d-8e6f-1a2b3c4d5e01";
        private const string Regarding = "<ReferenceObjectTypeNameSource>//ObjectTypeName</ReferenceObjectTypeNameSource><ReferenceObjectIdSource>//ObjectId</ReferenceObjectIdSource>";

        private static readonly MethodInfo DoUpload = typeof(DynamicsCRMModule).GetMethod("DoUpload", BindingFlags.NonPublic | BindingFlags.Static);

        private readonly int port = FreePort();
        private readonly CrmService service;

        public DynamicsCRMTests()
        {
            service = new CrmService($"http://127.0.0.1:{port}/Contoso/");
        }

        public void Dispose() => service.Dispose();

        private string Config(string annotation, string organization = "<OrganizationName>Contoso</OrganizationName>") =>
            $"<Configuration><BaseUrl>http://127.0.0.1:{port}/</BaseUrl>{organization}<Annotation>{annotation}</Annotation></Configuration>";

        private static XElement Reference(string type, string id) => new XElement("Crm", new XElement("ObjectTypeName", type), new XElement("ObjectId", id));

        /// <summary>A Word document whose data part holds the subject and the given elements.</summary>
        private static byte[] Document(XElement crm)
        {
            var container = new WordProcessingDocContainer(ClientPipeline.Docx());
            container.UpdateOrCreateCustomXmlPart(new JalneTroDocumentPart
            {
                Content = new XElement("DataModel", new XElement("Letter", new XElement("Text", new XAttribute("id", "Letter.Subject"), "Offer 4711")), crm)
            });
            return container.ToArray();
        }

        private static string Upload(byte[] document, string configuration, XElement arguments)
        {
            var content = new ContentContainer(document, "Word Template");
            var config = new Configuration { Id = Guid.NewGuid(), Name = "", Xml = XDocument.Parse(configuration) };
            var part = content.GetCurrentTemplateData<ICustomXmlStore>().GetCustomXmlPart<JalneTroDocumentPart>();
            var data = new AnnotationDataBuilder(config.Xml, arguments, part.Content, "Offerte");
            var args = new DocumentFunctionArgs { Sender = SenderType.Word, Arguments = arguments, FileName = "Offerte" };
            try
            {
                return (string)DoUpload.Invoke(null, new object[] { args, content.GetCurrentTemplateData<byte[]>(), data, config, string.Empty });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>The module composed as the client composes it, with its default configuration pointed at the service.</summary>
        [Fact]
        public void TheDocumentIsStoredAsANoteOfTheRegardingRecord()
        {
            var module = new CompositionContainer(new TypeCatalog(typeof(DynamicsCRMModule))).GetExportedValues<IFunctionModule>().Single();
            var configuration = XDocument.Parse(module.DefaultConfiguration);
            configuration.Root.Element("BaseUrl").Value = $"http://127.0.0.1:{port}";
            configuration.Root.Element("OrganizationName").Value = "Contoso";
            var document = Document(null);

            var answer = Upload(document, configuration.ToString(), new XElement("Arguments", Reference("contact", ContactId)));

            var note = service.Annotations.Single();
            Assert.Contains((string)note["AnnotationId"], answer);
            Assert.Equal(new[] { "Offerte", "Offerte.docx" }, new[] { (string)note["Subject"], (string)note["FileName"] });
            Assert.Equal(document, Convert.FromBase64String((string)note["DocumentBody"]));
            Assert.Equal(new[] { "contact", ContactId, "contact" }, new[] { (string)note["ObjectId"]["LogicalName"], (string)note["ObjectId"]["Id"], (string)note["ObjectTypeCode"] });
            Assert.Null(note["NoteText"]);
        }

        /// <summary>The configured paths are tried in the Connect arguments, then in the document's data; where both find
        /// nothing, the note goes out without a regarding record and the service refuses it.</summary>
        [Theory]
        [InlineData(true, true, "account", AccountId)]
        [InlineData(false, true, "contact", ContactId)]
        [InlineData(false, false, null, null)]
        public void TheRegardingRecordComesFromTheArgumentsElseFromTheDocument(bool inArguments, bool inDocument, string type, string id)
        {
            var arguments = new XElement("Arguments", inArguments ? Reference("account", AccountId) : null);

            var error = Record.Exception(() => Upload(Document(inDocument ? Reference("contact", ContactId) : null),
                Config("<SubjectSource>Letter/Text[@id='Letter.Subject']</SubjectSource>" + Regarding), arguments));

            Assert.Equal(type == null, error is WebException);
            var note = service.Annotations.SingleOrDefault();
            Assert.Equal(type, (string)note?["ObjectId"]["LogicalName"]);
            Assert.Equal(id, (string)note?["ObjectId"]["Id"]);
            Assert.Equal(type == null ? null : "Offer 4711", (string)note?["Subject"]);
        }

        /// <summary>Execute turns these into a cancelled result with the error, after its message box.</summary>
        [Theory]
        [InlineData("", ContactId, typeof(NullReferenceException))]
        [InlineData("<OrganizationName>Contoso</OrganizationName>", "0b8e1c5e-0000-4000-8000-000000000001", typeof(WebException))]
        public void AMissingSettingOrARefusedNoteStoresNothing(string organization, string contactId, Type expected)
        {
            var error = Record.Exception(() => Upload(Document(null), Config(Regarding, organization), new XElement("Arguments", Reference("contact", contactId))));

            Assert.IsType(expected, error);
            Assert.Empty(service.Annotations);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TheDialogClosesWithTheResultOfItsCommand(bool ok)
        {
            var viewModel = new DialogViewModel { DialogResult = !ok };
            bool? closedWith = null;
            viewModel.ClosingRequest += (sender, e) => closedWith = viewModel.DialogResult;

            (ok ? viewModel.OkCommand : viewModel.CancelCommand).Execute(null);

            Assert.Equal(ok, closedWith);
        }
    }
}
