using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.NetStandard.Infrastructure;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace JalneTro.DocumentEngine.Pipeline.Tests
{
    /// <summary>Documents made with OpenXml for the tests.</summary>
    internal static class Docs
    {
        public static byte[] Docx(string text)
        {
            using (var ms = new MemoryStream())
            {
                using (var doc = WordprocessingDocument.Create(ms, WordprocessingDocumentType.Document))
                {
                    doc.AddMainDocumentPart().Document = new W.Document(new W.Body(new W.Paragraph(new W.Run(new W.Text(text)))));
                }
                return ms.ToArray();
            }
        }

        public static byte[] Xlsx()
        {
            using (var ms = new MemoryStream())
            {
                using (var doc = SpreadsheetDocument.Create(ms, SpreadsheetDocumentType.Workbook))
                {
                    doc.AddWorkbookPart().Workbook = new DocumentFormat.OpenXml.Spreadsheet.Workbook(new DocumentFormat.OpenXml.Spreadsheet.Sheets());
                }
                return ms.ToArray();
            }
        }

        public static byte[] Pptx()
        {
            using (var ms = new MemoryStream())
            {
                using (var doc = PresentationDocument.Create(ms, PresentationDocumentType.Presentation))
                {
                    doc.AddPresentationPart().Presentation = new DocumentFormat.OpenXml.Presentation.Presentation();
                }
                return ms.ToArray();
            }
        }

        public static string BodyText(byte[] docx)
        {
            using (var doc = WordprocessingDocument.Open(new MemoryStream(docx), false))
                return string.Join("|", doc.MainDocumentPart.Document.Body.Elements<W.Paragraph>().Select(p => p.InnerText));
        }
    }

    [CustomXmlPartNamespace("urn:jalnetro:test")]
    [XmlRoot(Namespace = "urn:jalnetro:test")]
    public class TestPart
    {
        public string Value { get; set; }
    }

    internal class FakeMeta : IMetaTemplate
    {
        public List<string> Combined { get; } = new List<string>();
        public List<string> MergedSubs { get; } = new List<string>();
        public string ContentType => "Word Template";
        public string Id => "meta";
        public string Name => "FakeMeta";
        public IMetaTemplateConfiguration ConfigurationToObject(string configurationFieldContent) => null;
        public string ConfigurationToString(IMetaTemplateConfiguration metaTemplateConfiguration) => null;
        public byte[] GetEmptyTemplate() => null;

        public void Combine(CreationContext context, ContentContainer content, ContentContainer mergeSource) => Combined.Add("combined");

        public void MergeSubTemplate(CreationContext context, ContentContainer target, List<ValueTuple<string, int, ContentContainer>> subContents)
            => MergedSubs.AddRange(subContents.Select(s => s.Item1 + ":" + s.Item2));
    }

    /// <summary>Appends its configuration as a paragraph; merges configurations by joining them with '|'.</summary>
    internal class AppendFunction : IDocumentFunction
    {
        public AppendFunction(string id) { Id = id; }
        public List<string> Runs { get; } = new List<string>();
        public bool FailMerge { get; set; }
        public string Id { get; }
        public string Name => Id;
        public string DisplayName => Id;

        public ExecutionResult Execute(CreationContext context, ContentContainer content, string configuration)
        {
            Runs.Add(configuration);
            var container = content.GetCurrentTemplateData<WordProcessingDocContainer>();
            container.Document.MainDocumentPart.Document.Body.AppendChild(new W.Paragraph(new W.Run(new W.Text(configuration))));
            return ExecutionResult.OK();
        }

        public ExecutionResult<string> MergeConfiguration(string existingConfig, string configToMerge, ChainBuildingContext context)
            => FailMerge ? ExecutionResult<string>.Error("BadConfig", "cannot merge") : ExecutionResult.OK(existingConfig + "|" + configToMerge);
    }

    internal class FakeLoader : ITemplateChainDependencyLoader
    {
        public FakeMeta Meta { get; } = new FakeMeta();
        public Dictionary<string, AppendFunction> Functions { get; } = new Dictionary<string, AppendFunction>();
        public Dictionary<string, string> Configurations { get; } = new Dictionary<string, string>();
        public byte[] RootDocument { get; set; } = Docs.Docx("Hello");

        public TemplateData GetTemplateData(Template template)
            => new TemplateData(Meta, null, template.Id, id => new ContentContainer(id == "root" ? RootDocument : null, "Word Template"));

        public IDocumentFunction GetDocumentFunction(DocumentFunction df)
            => Functions.TryGetValue(df.Id, out var f) ? f : Functions[df.Id] = new AppendFunction(df.Id);

        public string GetConfiguration(Configuration config, ChainBuildingContext context)
            => Configurations.TryGetValue(config.Id, out var c) ? c : config.Id;

        public string GetDefaultConfiguration(DocumentFunction df, ChainBuildingContext context) => "default:" + df.Id;
    }
}
