using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.DocumentFunction;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace JalneTro.Server
{
    /// <summary>
    /// Runs a server module as a host does: exported through MEF, one document-function step over a
    /// .docx made here. Each test project names its module's assembly in <c>ModuleAssembly</c>.
    /// </summary>
    internal static partial class ServerPipeline
    {
        public static IDocumentFunction Module { get; } = (IDocumentFunction)new CompositionContainer(new AssemblyCatalog(ModuleAssembly)).GetExportedValues<IServerFunctionModule>().Single();

        public static byte[] Docx()
        {
            using (var ms = new MemoryStream())
            {
                using (var doc = WordprocessingDocument.Create(ms, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                    doc.AddMainDocumentPart().Document = new W.Document(new W.Body(new W.Paragraph(new W.Run(new W.Text("Hello")))));
                return ms.ToArray();
            }
        }

        public static CreationContext Run(string configuration, XElement arguments = null, string command = "InitialData", string argumentsId = null)
        {
            var chain = new CreationChain(PipelineVersion.V2) { SourceTemplate = new TemplateData(null, null, "root", new ContentContainer(Docx(), "Word Template")) };
            chain.Steps.Add(new DocumentFunctionStep(Module, configuration));
            var context = new CreationContext(chain.SourceTemplate, chain.Version);
            context.AddService<IDocumentFunctionArgs>(new DocumentFunctionArgs { Commands = new[] { command } });
            if (arguments != null)
                context.AddService("Arguments_" + (argumentsId ?? Module.Id), arguments);
            return chain.Execute(context);
        }

        public static ICustomXmlStore Store(CreationContext context)
            => new ContentContainer(context.ResultData.Data.GetCurrentTemplateData<byte[]>(), "Word Template").GetCurrentTemplateData<ICustomXmlStore>();
    }
}
