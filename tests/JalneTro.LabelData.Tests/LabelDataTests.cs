using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using JalneTro.Core.DialogService;
using JalneTro.Core.Repository;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.PipelineComponents;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.LabelData.ViewModel;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;
using Configuration = JalneTro.Shared.DocumentFunction.Configuration;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace JalneTro.LabelData.Tests
{
    /// <summary>
    /// "EditLabels", and "InitialData" with recipients, open the WPF label dialog, which Mono cannot load; the
    /// commands that build the label sheet without it run here.
    /// </summary>
    public class LabelDataTests
    {
        static LabelDataTests() => WpfPlaceholders.Register();

        private const string Sheet = "<LabelDataConfiguration><LabelTemplate><Columns>2</Columns><Rows>3</Rows></LabelTemplate></LabelDataConfiguration>";

        private static ContactItem Contact(string lastName, params int[] labels)
        {
            var contact = new ContactItem("CH") { Labels = labels.ToList() };
            contact.ContactViewOptions.AddressType = AddressTypeEnum.Private;
            contact.Person.FirstName = "Anna";
            contact.Person.LastName = lastName;
            contact.Person.Address.Street = "Musterweg 10";
            contact.Person.Address.City = new City { ZipCode = "1234", Name = "Musterdorf" };
            return contact;
        }

        /// <summary>Runs the module as the client composes it, in one document-function step over a .docx with a document part (and its Profile section) and the recipients.</summary>
        private static (ExecutionResult Result, JalneTroDocumentPart Part) Run(string command, string configuration, Guid metaTemplateId, params ContactItem[] contacts)
        {
            byte[] docx;
            using (var stream = new MemoryStream())
            {
                using (var document = WordprocessingDocument.Create(stream, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                    document.AddMainDocumentPart().Document = new W.Document(new W.Body(new W.Paragraph(new W.Run(new W.Text("Hello")))));
                docx = stream.ToArray();
            }
            var container = new WordProcessingDocContainer(docx);
            container.UpdateOrCreateCustomXmlPart(new JalneTroDocumentPart
            {
                LCID = 1031,
                BindingMode = JalneTroDocumentModeEnum.NewDocument,
                Content = XElement.Parse("<DataModel><Profile><Text id='Profile.Name'><![CDATA[Hans Muster]]></Text></Profile></DataModel>")
            });
            var contactsPart = new JalneTroContactsPart();
            contactsPart.Contacts.AddRange(contacts);
            container.UpdateOrCreateCustomXmlPart(contactsPart);

            var composition = new CompositionContainer(new TypeCatalog(typeof(LabelDataModule)));
            composition.ComposeExportedValue<IDialogService>(null);
            composition.ComposeExportedValue<IRepositoryProxy>(null);
            var module = (IDocumentFunction)composition.GetExportedValues<IFunctionModule>().Single();
            var chain = new CreationChain(PipelineVersion.V2) { SourceTemplate = new TemplateData(null, null, "root", new ContentContainer(container.ToArray(), "Word Template")) };
            chain.Steps.Add(new DocumentFunctionStep(module, configuration));
            var context = new CreationContext(chain.SourceTemplate, chain.Version);
            context.AddService<IDocumentFunctionArgs>(new DocumentFunctionArgs { Commands = new[] { command }, MetaTemplateId = metaTemplateId });
            context.AddService<DocumentFunctionSettings>(new DocumentFunctionSettings());
            chain.Execute(context);
            var part = context.ResultData.Data.GetCurrentTemplateData<ICustomXmlStore>().GetCustomXmlPart<JalneTroDocumentPart>();
            part.CreateSections();
            return (context.Result, part);
        }

        private static string Value(CustomDataNodeGroup label, string id) => label.DataNodes.SingleOrDefault(n => n.Id == label.Id + "." + id)?.GetValue();

        [Fact]
        public void EachRecipientGoesOnTheLabelsItWasPlacedOn()
        {
            var (result, part) = Run("SilentInitialData", Sheet, WordLabelTemplate.ID, Contact("Beispiel", 0, 3), Contact("Probst", 4));

            Assert.Equal(ExecutionResultType.OK, result.GetResultType(true));
            // Three rows of two: every cell of the sheet gets its group, whether a recipient sits on it or not.
            var labels = part.Sections.Single(s => s.Name == "Labels").DataNodeGroups;
            Assert.Equal(Enumerable.Range(0, 6).Select(i => "Label_" + i), labels.Select(l => l.Id));
            Assert.Equal(new[] { "Beispiel", null, null, "Beispiel", "Probst", null }, labels.Select(l => Value(l, "Person.LastName")));
            Assert.Equal("Anna Probst\nMusterweg 10\n1234 Musterdorf", Value(labels[4], "Person.Anschrift"));
            // The sender's profile is copied onto the used labels and left blank on the empty ones.
            Assert.Equal(new[] { "Hans Muster", " ", " ", "Hans Muster", "Hans Muster", " " }, labels.Select(l => Value(l, "Profile.Name")));
        }

        [Fact]
        public void WithoutRecipientsInitialDataBuildsAnEmptySheetWithoutTheDialog()
        {
            // No configuration: the module's default, a sheet of seven rows of three.
            var (result, part) = Run("InitialData", null, WordLabelTemplate.ID);

            Assert.Equal(ExecutionResultType.OK, result.GetResultType(true));
            var labels = part.Sections.Single(s => s.Name == "Labels").DataNodeGroups;
            Assert.Equal(21, labels.Count);
            Assert.All(labels, l => Assert.True(string.IsNullOrWhiteSpace(Value(l, "Person.Anschrift"))));
        }

        [Theory]
        [InlineData("<LabelDataConfiguration><LabelTemplate><Columns>2</Columns></LabelTemplate></LabelDataConfiguration>", "90B5AA90-DADD-47C1-8D1A-A49016C2BCB3")]
        [InlineData(Sheet, "00000000-0000-0000-0000-000000000000")]  // not a label template
        public void WithoutASheetSizeOrOutsideLabelTemplatesTheDocumentStaysAsItIs(string configuration, string metaTemplateId)
        {
            var (result, part) = Run("SilentInitialData", configuration, Guid.Parse(metaTemplateId), Contact("Beispiel", 0));

            Assert.NotEqual(ExecutionResultType.Error, result.GetResultType(false));
            Assert.Equal(new[] { "Profile" }, part.Sections.Select(s => s.Name));
        }

        [Theory]
        [InlineData("<Columns>3</Columns><Rows>7</Rows>", 7, 3)]
        [InlineData("<Columns>3</Columns>", 0, 0)]
        [InlineData("<Columns>drei</Columns><Rows>7</Rows>", 0, 0)]
        [InlineData("<Columns>0</Columns><Rows>7</Rows>", 0, 0)]
        public void ASheetNeedsWholeNonZeroRowsAndColumns(string layout, int rows, int columns)
        {
            var template = new LabelTemplateItem { Configuration = new Configuration { Xml = XDocument.Parse($"<LabelDataConfiguration><LabelTemplate>{layout}</LabelTemplate></LabelDataConfiguration>") } };

            Assert.Equal(rows == 0 ? null : Tuple.Create(rows, columns), template.Dimensions);
        }
    }
}
