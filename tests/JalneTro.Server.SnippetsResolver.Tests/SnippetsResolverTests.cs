using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.DocumentEngine.PipelineComponents;
using JalneTro.Server.Snippets.Resolver;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Enum;
using JalneTro.Shared.NetStandard.Infrastructure;
using JalneTro.Shared.Repository;
using Xunit;

namespace JalneTro.Server.SnippetsResolver.Tests
{
    public class SnippetsResolverTests
    {
        private class Group : ISnippetGroup
        {
            public int Sort => 0;
            public Guid Id { get; } = Guid.NewGuid();
            public Guid? ParentId => null;
            public string Usage => "Public";
            public IEnumerable<IPermission> Permissions => new IPermission[0];
        }

        private class AutoText : ISnippet
        {
            public int Sort => 0;
            public Guid Id { get; } = Guid.NewGuid();
            public Guid SnippetGroupId { get; set; }
            public Guid SnippetId => Id;
            public IEnumerable<IPermission> Permissions => new IPermission[0];
            public bool IsAutoText => true;
            public string AutoTextName { get; set; }
        }

        private class Data : ISnippetData
        {
            public int LCID { get; set; } = 1033;
            public SnippetType Type { get; set; } = SnippetType.OpenXml;
            public string BlobEncoding => "utf-8";
            public Guid SnippetId { get; set; }
            public string Text { get; set; } = "Kind regards";
            public Task<byte[]> GetBlobBinaryDataAsync() => Task.Run(() => Encoding.UTF8.GetBytes(WordprocessingDocument.Open(Docx(Text), false).ToFlatOpcString()));
        }

        /// <summary>A snippet whose numbered items, one inside a table, all link to one address.</summary>
        private class ListData : Data, ISnippetData
        {
            Task<byte[]> ISnippetData.GetBlobBinaryDataAsync() => Task.Run(() =>
            {
                var stream = new MemoryStream();
                using (var document = WordprocessingDocument.Create(stream, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                {
                    var main = document.AddMainDocumentPart();
                    main.AddNewPart<NumberingDefinitionsPart>().Numbering = new Numbering(
                        new AbstractNum(new Level(new NumberingFormat { Val = NumberFormatValues.Decimal }, new LevelText { Val = "%1." }) { LevelIndex = 0 }) { AbstractNumberId = 0 },
                        new NumberingInstance(new AbstractNumId { Val = 0 }) { NumberID = 5 });
                    var link = main.AddHyperlinkRelationship(new Uri("https://example.org/"), true).Id;
                    Paragraph Item(string text) => new Paragraph(new ParagraphProperties(new NumberingProperties(new NumberingLevelReference { Val = 0 }, new NumberingId { Val = 5 })), new Hyperlink(new Run(new Text(text))) { Id = link });
                    main.Document = new Document(new Body(Item("one"), Item("two"), new Table(new TableRow(new TableCell(Item("three"))))));
                }
                return Encoding.UTF8.GetBytes(WordprocessingDocument.Open(stream, false).ToFlatOpcString());
            });
        }

        private class Repository : IDataRepositoryRegistration, IDocumentFunctionRepository<IDocumentFunctionData>, ISnippetRepository<ISnippetData, ISnippet, ISnippetGroup>
        {
            private readonly SnippetContainer<ISnippetData, ISnippet, ISnippetGroup> container;

            public Repository()
            {
                var group = new Group();
                var snippet = new AutoText { SnippetGroupId = group.Id, AutoTextName = "Greet<ing>" };
                container = new SnippetContainer<ISnippetData, ISnippet, ISnippetGroup>(new[] { snippet }, new[] { group },
                    new[] { new Data { SnippetId = snippet.Id, LCID = 1031, Text = "Freundliche Grüsse" }, new Data { SnippetId = snippet.Id } }, new Guid[0], false, false, Guid.Empty, new HashSet<string>());
            }

            public bool AreRepositoriesAvailable => true;
            public ITemplateRepository<ITemplate, ITemplateRelation> TemplateRepository => null;
            public IDocumentFunctionRepository<IDocumentFunctionData> DocumentFunctionRepository => this;
            public IProfileRepository<IProfile> ProfileRepository => null;
            public ISnippetRepository<ISnippetData, ISnippet, ISnippetGroup> SnippetRepository => this;
            public ISettingsRepository SettingsRepository => null;
            public IGlobalConfigurationRepository<IGlobalConfiguration> GlobalConfigurations => null;
            public IGlobalTranslationRepository<IGlobalTranslation> GlobalTranslations => null;
            public IEnumerable<IDocumentFunctionData> GetDocumentFunctions() => new IDocumentFunctionData[0];
            public void Save(IDocumentFunctionData documentFunction) => throw new NotSupportedException();
            public bool IsDocumentFunctionActive(Guid documentFunctionId) => throw new NotSupportedException();
            public ISnippetContainer<ISnippetData, ISnippet, ISnippetGroup> GetSnippetContainer(params Guid[] snippetIds) => container;
        }

        private static MemoryStream Docx(string text)
        {
            var stream = new MemoryStream();
            using (var document = WordprocessingDocument.Create(stream, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                document.AddMainDocumentPart().Document = new Document(new Body(new Paragraph(new Run(new Text(text)))));
            }

            return stream;
        }

        private static (ExecutionResult Result, ContentContainer Content) Run(string configuration, string autoTextDisabled = null)
        {
            // Composed through MEF, as the host finds its server function modules.
            var module = new CompositionContainer(new AssemblyCatalog(typeof(SnippetsResolverModule).Assembly)).GetExportedValues<IServerFunctionModule>().OfType<SnippetsResolverModule>().Single();
            module.Initialize(new Repository());
            var settings = new DocumentFunctionSettings();
            if (autoTextDisabled != null)
            {
                settings.GetViewFor(module)["AutoTextDisabled"] = autoTextDisabled;
            }

            var context = new CreationContext(null, PipelineVersion.V2);
            context.AddService<IDocumentFunctionArgs>(new DocumentFunctionArgs { Commands = new[] { "InitialData" }, Sender = SenderType.Word, DocumentLanguageId = 1033 });
            context.AddService<DocumentFunctionSettings>(settings);
            context.AddService("Arguments_" + module.Id, XElement.Parse("<Arguments><Snippet bookmark='Closing' type='OpenXml' /><Snippet type='OpenXml' /></Arguments>"));
            var content = new ContentContainer(Docx("Letter").ToArray(), "Word Template");
            return (module.Execute(context, content, configuration), content);
        }

        private static DocPart[] Glossary(ContentContainer content) =>
            content.GetCurrentTemplateData<WordProcessingDocContainer>().Document.MainDocumentPart.GlossaryDocumentPart?.GlossaryDocument.DocParts.Elements<DocPart>().ToArray() ?? new DocPart[0];

        [Fact]
        public void InitialDataStoresTheRequestedSnippetsAndTheAutoTextGlossary()
        {
            var (result, content) = Run(null);

            Assert.Equal(ExecutionResultType.OK, result.GetResultType(true));
            Assert.Equal(new[] { "Closing" }, content.GetCurrentTemplateData<ICustomXmlStore>().GetCustomXmlPart<JalneTroSnippetsPart>().Snippets.Select(s => s.Bookmark));
            var entry = Glossary(content).Single();
            Assert.Equal("Greeting", entry.DocPartProperties.DocPartName.Val.Value);
            Assert.Equal("Public", entry.DocPartProperties.Category.Name.Val.Value);
            Assert.Equal("Kind regards", entry.DocPartBody.InnerText);
        }

        [Theory]
        [InlineData("<Configuration><AutoText Disabled='true' /></Configuration>", null, 0, 0)]
        [InlineData("<Configuration><AutoText Disabled='false' /></Configuration>", "true", 0, 0)]
        [InlineData("<Configuration><AutoText Disabled='yes' /></Configuration>", null, 1, 1)]
        [InlineData("<Configuration>", null, 1, 1)]
        public void AutoTextCanBeSwitchedOffByConfigurationOrDocumentSetting(string configuration, string setting, int entries, int warnings)
        {
            var (result, content) = Run(configuration, setting);

            Assert.Equal(entries, Glossary(content).Length);
            Assert.Equal(warnings, result.GetMessages(LogMessageType.Warning).Count());
        }

        [Fact]
        public void GlossaryNamesAreMadeUniqueAndOnlyOpenXmlSnippetsAreTaken()
        {
            var group = new Group();
            (ISnippetGroup, ISnippet, ISnippetData) Entry(SnippetType type) => (group, new AutoText { AutoTextName = "Greeting" }, new Data { Type = type });

            using (var document = WordprocessingDocument.Open(Docx("Letter"), true))
            {
                var result = new SnippetsResolverModule().InsertGlossary(document, new[] { Entry(SnippetType.OpenXml), Entry(SnippetType.Text), Entry(SnippetType.OpenXml) });

                Assert.Equal(new[] { "Greeting", "Greeting 2" }, document.MainDocumentPart.GlossaryDocumentPart.GlossaryDocument.DocParts.Elements<DocPart>().Select(p => p.DocPartProperties.DocPartName.Val.Value));
                Assert.Single(result.GetMessages(LogMessageType.Warning));
            }
        }

        [Fact]
        public void SnippetListItemsKeepOneNumberingAndTheirLinksAlsoInTables()
        {
            using (var document = WordprocessingDocument.Open(Docx("Letter"), true))
            {
                new SnippetsResolverModule().InsertGlossary(document, new[] { ((ISnippetGroup)new Group(), (ISnippet)new AutoText { AutoTextName = "List" }, (ISnippetData)new ListData()) });

                var glossary = document.MainDocumentPart.GlossaryDocumentPart;
                var body = glossary.GlossaryDocument.DocParts.Elements<DocPart>().Single().DocPartBody;
                var instance = glossary.NumberingDefinitionsPart.Numbering.Elements<NumberingInstance>().Single();
                Assert.Equal(new[] { instance.NumberID.Value, instance.NumberID.Value, instance.NumberID.Value }, body.Descendants<NumberingId>().Select(n => n.Val.Value));
                var link = glossary.HyperlinkRelationships.Single();
                Assert.All(body.Descendants<Hyperlink>(), h => Assert.Equal(link.Id, h.Id.Value));
            }
        }

        /// <summary>A letter whose paragraph styles are numbered through its own numbering.</summary>
        private static WordprocessingDocument NumberedStyles(Func<NumberingDefinitionsPart, Numbering> numbering, params Style[] styles)
        {
            var document = WordprocessingDocument.Open(Docx("Letter"), true);
            var numberingPart = document.MainDocumentPart.AddNewPart<NumberingDefinitionsPart>();
            numberingPart.Numbering = numbering(numberingPart);
            document.MainDocumentPart.AddNewPart<StyleDefinitionsPart>().Styles = new Styles(styles);
            new SnippetsResolverModule().InsertGlossary(document, new[] { ((ISnippetGroup)new Group(), (ISnippet)new AutoText { AutoTextName = "Greeting" }, (ISnippetData)new Data()) });
            return document;
        }

        private static Style NumberedStyle(string id, int level, int numberId) =>
            new Style(new StyleName { Val = id }, new StyleParagraphProperties(new NumberingProperties(new NumberingLevelReference { Val = level }, new NumberingId { Val = numberId }))) { Type = StyleValues.Paragraph, StyleId = id };

        [Fact]
        public void AStyleListWithAPictureBulletIsCopiedToTheGlossaryWithItsPicture()
        {
            var picture = new byte[] { 137, 80, 78, 71 };
            using (var document = NumberedStyles(part =>
            {
                var image = part.AddImagePart(ImagePartType.Png);
                image.FeedData(new MemoryStream(picture));
                return new Numbering(
                    new NumberingPictureBullet(new PictureBulletBase(new DocumentFormat.OpenXml.Vml.Shape(new DocumentFormat.OpenXml.Vml.ImageData { RelationshipId = part.GetIdOfPart(image) }))) { NumberingPictureBulletId = 0 },
                    new AbstractNum(new Level(new NumberingFormat { Val = NumberFormatValues.Bullet }, new LevelText { Val = "" }, new LevelPictureBulletId { Val = 0 }) { LevelIndex = 0 }) { AbstractNumberId = 0 },
                    new NumberingInstance(new AbstractNumId { Val = 0 }) { NumberID = 1 });
            }, NumberedStyle("ListBullet", 0, 1)))
            {
                var glossaryNumbering = document.MainDocumentPart.GlossaryDocumentPart.NumberingDefinitionsPart;
                var bulletId = glossaryNumbering.Numbering.Descendants<LevelPictureBulletId>().Single().Val.Value;
                var bullet = glossaryNumbering.Numbering.Elements<NumberingPictureBullet>().Single(b => b.NumberingPictureBulletId.Value == bulletId);
                var copy = new MemoryStream();
                glossaryNumbering.GetPartById(bullet.Descendants<DocumentFormat.OpenXml.Vml.ImageData>().Single().RelationshipId).GetStream().CopyTo(copy);
                Assert.Equal(picture, copy.ToArray());
            }
        }

        [Fact]
        public void HeadingStylesOfOneMultilevelListKeepOneListInTheGlossary()
        {
            using (var document = NumberedStyles(part => new Numbering(
                    new AbstractNum(new Level(new LevelText { Val = "%1." }) { LevelIndex = 0 }, new Level(new LevelText { Val = "%1.%2." }) { LevelIndex = 1 }) { AbstractNumberId = 0 },
                    new NumberingInstance(new AbstractNumId { Val = 0 }) { NumberID = 1 }),
                NumberedStyle("Heading1", 0, 1), NumberedStyle("Heading2", 1, 1)))
            {
                var glossary = document.MainDocumentPart.GlossaryDocumentPart;
                var instance = glossary.NumberingDefinitionsPart.Numbering.Elements<NumberingInstance>().Single();
                Assert.Equal(new[] { instance.NumberID.Value, instance.NumberID.Value }, glossary.StyleDefinitionsPart.Styles.Descendants<NumberingId>().Select(n => n.Val.Value));
            }
        }
    }
}
