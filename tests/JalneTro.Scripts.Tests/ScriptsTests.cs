using System.Xml.Linq;
using System.Xml.XPath;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Document;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;

namespace JalneTro.Scripts.Tests
{
    public class ScriptsTests
    {
        [Fact]
        public void ExportedAsClientModuleItsScriptRunsInTheChainsScriptingStep()
        {
            var run = ClientPipeline.Run("<Configuration><Script version='2'><CustomDataNode id='Greeting'><Line><Text>Dear</Text></Line></CustomDataNode></Script></Configuration>", scripting: true);

            Assert.IsType<ScriptsModule>(ClientPipeline.Module);
            Assert.Equal(new[] { "JalneTro.Shared.DocumentFunction.IFunctionModule:Scripts", "Microsoft.Practices.Prism.Modularity.IModule:Scripts" }, ClientPipeline.Exports);
            Assert.Equal(ExecutionResultType.OK, run.Result.GetResultType());
            var content = ClientPipeline.Store(run).GetCustomXmlPart<JalneTroDocumentPart>().Content;
            Assert.Equal("Dear", (string)content.XPathSelectElement("//Scripting/*[@id='CustomElements.Greeting']"));
        }
    }
}
