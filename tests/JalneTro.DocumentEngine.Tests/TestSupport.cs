using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.DocumentEngine.PipelineComponents;
using JalneTro.Shared.Document.Pipeline;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using JalneTro.Shared.Repository;

namespace JalneTro.DocumentEngine.Tests
{
    internal static class Docs
    {
        /// <summary>
        /// Installs the Word and Outlook features as the setup would, before the meta templates are
        /// first looked up.
        /// </summary>
        public static void InstallFeatures()
        {
            // Once per run, before any test reads it: Mono's registry does not take a write while
            // another thread holds the same key.
            lock (FeaturesLock)
            {
                if (featuresInstalled)
                    return;
                using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\JalneTro"))
                    key.SetValue("Features", "Word, Outlook");
                featuresInstalled = true;
            }
        }

        private static readonly object FeaturesLock = new object();
        private static bool featuresInstalled;

        /// <summary>A Word document (or template) with the given body content, a section and a settings part.</summary>
        public static byte[] Word(bool template, params OpenXmlElement[] body)
        {
            using (var ms = new MemoryStream())
            {
                using (var doc = WordprocessingDocument.Create(ms, template ? WordprocessingDocumentType.Template : WordprocessingDocumentType.Document))
                {
                    var main = doc.AddMainDocumentPart();
                    main.Document = new Document(new Body(body.Concat(new[] { new SectionProperties() })));
                    main.AddNewPart<DocumentSettingsPart>().Settings = new Settings();
                }

                return ms.ToArray();
            }
        }

        public static byte[] Word(params string[] paragraphs) =>
            Word(false, paragraphs.Select(p => (OpenXmlElement)new Paragraph(new Run(new Text(p)))).ToArray());

        /// <summary>The paragraph texts of a Word document, joined with '|'.</summary>
        public static string Text(byte[] docx)
        {
            using (var doc = WordprocessingDocument.Open(new MemoryStream(docx), false))
            {
                return string.Join("|", doc.MainDocumentPart.Document.Body.Elements<Paragraph>().Select(p => p.InnerText).Where(t => t.Length > 0));
            }
        }
    }

    /// <summary>A document function that appends the text of its XML configuration as a paragraph.</summary>
    internal class AppendText : BaseDocumentFunctionModule
    {
        public static readonly Guid FunctionId = new Guid("6a1d0c1e-0000-4000-8000-000000000001");

        public override Guid Id => FunctionId;
        public override string Name => "AppendText";
        public override string Version => "1";
        public override string DisplayName => Name;
        public override string Description => Name;
        public override Guid[] MetaTemplateIds => new[] { WordTemplate.ID };

        public override ExecutionResult Execute(CreationContext context, ContentContainer content, string configuration)
        {
            var doc = content.GetCurrentTemplateData<WordProcessingDocContainer>();
            doc.Document.MainDocumentPart.Document.Body.AppendChild(new Paragraph(new Run(new Text(System.Xml.Linq.XElement.Parse(configuration).Value))));
            doc.Document.MainDocumentPart.Document.Save();
            content.SetCurrentTemplateData(doc);
            context.GetService<DocumentFunctionSettings>()?.GetViewFor(this).Add("Appended", System.Xml.Linq.XElement.Parse(configuration).Value);
            return ExecutionResult.OK();
        }
    }

    internal class FakeTemplate : ITemplate
    {
        public Guid MetaTemplateId { get; set; } = WordTemplate.ID;
        public string Configuration { get; set; }
        public Guid BaseTemplateId { get; set; }
        public Guid TemplateId { get; set; }
        public Guid Id { get; set; }
        public DateTime? DocumentStaleDate { get; set; }
        public string DocumentStaleInformation { get; set; }
        public IEnumerable<IAttachedDocumentFunction> TemplateDocumentFunctions { get; set; } = new List<IAttachedDocumentFunction>();
        public IEnumerable<ITemplateRelation> TemplateRelations { get; set; } = new List<ITemplateRelation>();
        public IEnumerable<int> SupportedLanguages { get; set; } = new[] { 1031 };
        public bool IsPublished { get; set; } = true;
        public bool IsDraft { get; set; }
        public byte[] Content { get; set; }
    }

    internal class FakeAttachedFunction : IAttachedDocumentFunction
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public Guid DocumentFunctionId { get; set; }
        public string Configuration { get; set; }
        public int Sort { get; set; }
        public bool? IsActive { get; set; } = true;
    }

    internal class FakeRepository : IDataRepositoryRegistration, ISettingsRepository
    {
        public ITemplateRepository<ITemplate, ITemplateRelation> TemplateRepository => null;
        public IDocumentFunctionRepository<IDocumentFunctionData> DocumentFunctionRepository => null;
        public IProfileRepository<IProfile> ProfileRepository => null;
        public ISnippetRepository<ISnippetData, ISnippet, ISnippetGroup> SnippetRepository => null;
        public ISettingsRepository SettingsRepository => this;
        public IGlobalConfigurationRepository<IGlobalConfiguration> GlobalConfigurations => null;
        public IGlobalTranslationRepository<IGlobalTranslation> GlobalTranslations => null;
        public bool AreRepositoriesAvailable => true;
        public int DefaultDocumentLcid => 1031;
    }

    /// <summary>The pipeline over an in-memory template repository.</summary>
    internal class TestPipeline : JalneTroPipelineHelper
    {
        public readonly Dictionary<Guid, FakeTemplate> Templates = new Dictionary<Guid, FakeTemplate>();

        public TestPipeline(params IFunctionModule[] more) : base(new IFunctionModule[] { new AppendText() }.Concat(more))
        {
        }

        /// <summary>Adds a Word template with one paragraph and the given functions (id, configuration).</summary>
        public Guid Add(string text, Guid baseTemplate = default, params (Guid function, string configuration)[] functions)
        {
            var id = Guid.NewGuid();
            this.Templates[id] = new FakeTemplate
            {
                Id = id,
                TemplateId = id,
                BaseTemplateId = baseTemplate,
                Content = Docs.Word(text),
                TemplateDocumentFunctions = functions.Select((f, i) => new FakeAttachedFunction { DocumentFunctionId = f.function, Configuration = f.configuration, Sort = i }).ToList()
            };
            return id;
        }

        public override string GetMetaTemplateIdFor(Guid internalTemplateId) => this.Templates[internalTemplateId].MetaTemplateId.ToString();

        public override byte[] LoadTemplateContent(string id) => this.Templates[Guid.Parse(id)].Content;

        public override bool IsMetaTemplateDisabled(Guid id) => false;

        public override bool IsDfActive(string dfId) => true;

        /// <summary>A template that is not published is found only outside the published mode, as in the repository.</summary>
        public override ITemplate LoadTemplate(TemplateIds templateId, CreationMode mode) =>
            this.Templates.TryGetValue(templateId.TemplateId ?? templateId.InternalTemplateId ?? Guid.Empty, out var t) && (t.IsPublished || mode != CreationMode.Published) ? t : null;

        public override CreationContext GetLegacyServices(TemplateTree templateTree, CreationChain chain, JalneTro.Shared.Connect.JalneTroConnect connect, IDocumentFunctionArgs documentFunctionArgs)
        {
            var services = base.GetLegacyServices(templateTree, chain, connect, documentFunctionArgs);
            services.AddService<IDataRepositoryRegistration>(new FakeRepository());
            return services;
        }

        /// <summary>Generates a document from the template: tree, chain, legacy services, execution.</summary>
        public CreationContext Generate(Guid templateId, CreationMode mode = CreationMode.Published)
        {
            var profile = new Profile(Guid.Empty);
            var tree = this.CreateTreeFromTemplate(TemplateIds.Published(templateId), mode, PipelineVersion.V2);
            var chain = this.CreateChain(tree, profile, 1031, 1031, null, commands: "InitialData");
            var context = this.GetLegacyServices(tree, chain, null, IntPtr.Zero, profile, 1031, 1031, new Dictionary<string, bool>(), "InitialData");
            return chain.Execute(context);
        }
    }
}
