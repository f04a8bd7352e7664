using System.Linq;
using System.Xml.Linq;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Document;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;

namespace JalneTro.CustomInterfaceConnector.Tests
{
    public class CustomInterfaceConnectorTests
    {
        [Fact]
        public void ExportedAsClientModuleItMapsTheInterfaceInput()
        {
            var run = ClientPipeline.Run("<Configuration><InterfaceDescription Name=\"Invoice\"><Node Id=\"Total\" /></InterfaceDescription></Configuration>",
                XElement.Parse("<Arguments><Interface Name=\"Invoice\"><Node Id=\"Total\" Value=\"12.50\" /></Interface></Arguments>"));

            Assert.IsType<CustomInterfaceConnectorModule>(ClientPipeline.Module);
            Assert.Equal(new[] { "JalneTro.Shared.DocumentFunction.IFunctionModule:ConnectInterfaceDefinition", "Microsoft.Practices.Prism.Modularity.IModule:ConnectInterfaceDefinition" }, ClientPipeline.Exports);
            Assert.Equal(ExecutionResultType.OK, run.Result.GetResultType());
            var part = ClientPipeline.Store(run).GetCustomXmlPart<JalneTroDocumentPart>();
            part.CreateSections();
            var total = (TextNode)part.Sections.Single(s => s.Name == "Interfaces").DataNodeGroups.Single().DataNodes.Single();
            Assert.Equal("12.50", total.Text);
        }
    }
}
