using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.PipelineComponents;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.DocumentFunction;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace JalneTro
{
    /// <summary>
    /// Runs a client module as the client finds it: the single <see cref="IFunctionModule"/> export of its
    /// assembly, in one document-function step over a .docx made here.
    /// Each test project names its module's assembly in <c>ModuleAssembly</c>.
    /// </summary>
    internal static partial class ClientPipeline
    {
        private static readonly CompositionContainer Container = new CompositionContainer(new AssemblyCatalog(ModuleAssembly));

        public static IFunctionModule Module => Container.GetExportedValues<IFunctionModule>().Single();

        /// <summary>Every contract the assembly exports, with the Prism module name where there is one.</summary>
        public static string[] Exports => Container.Catalog.Parts.ToArray().SelectMany(p => p.ExportDefinitions)
            .Select(e => e.ContractName + (e.Metadata.TryGetValue("ModuleName", out var name) ? ":" + name : "")).OrderBy(c => c).ToArray();

        public static byte[] Docx()
        {
            using (var ms = new MemoryStream())
            {
                using (var doc = WordprocessingDocument.Create(ms, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                    doc.AddMainDocumentPart().Document = new W.Document(new W.Body(new W.Paragraph(new W.Run(new W.Text("Hello")))));
                return ms.ToArray();
            }
        }

        /// <summary>With <paramref name="scripting"/> the chain ends in the legacy scripting step, as the engine's chains do.</summary>
        public static CreationContext Run(string configuration, XElement arguments = null, bool scripting = false)
        {
            var module = (IDocumentFunction)Module;
            var chain = new CreationChain(PipelineVersion.V2) { SourceTemplate = new TemplateData(null, null, "root", new ContentContainer(Docx(), "Word Template")) };
            chain.Steps.Add(new DocumentFunctionStep(module, configuration));
            if (scripting)
                chain.Steps.Add(LegacyScriptingChainStep.CreateForChain(chain));
            var context = new CreationContext(chain.SourceTemplate, chain.Version);
            context.AddService<IDocumentFunctionArgs>(new DocumentFunctionArgs { Commands = new[] { "InitialData" } });
            context.AddService<DocumentFunctionSettings>(new DocumentFunctionSettings());
            if (arguments != null)
                context.AddService("Arguments_" + module.Id, arguments);
            return chain.Execute(context);
        }

        public static ICustomXmlStore Store(CreationContext context)
            => new ContentContainer(context.ResultData.Data.GetCurrentTemplateData<byte[]>(), "Word Template").GetCurrentTemplateData<ICustomXmlStore>();
    }
}
