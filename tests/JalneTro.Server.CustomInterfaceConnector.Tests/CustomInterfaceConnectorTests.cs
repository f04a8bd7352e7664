using System.Linq;
using System.Xml.Linq;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Document;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;

namespace JalneTro.Server.CustomInterfaceConnector.Tests
{
    public class CustomInterfaceConnectorTests
    {
        private const string Config = "<Configuration><InterfaceDescription Name=\"Invoice\" Description=\"Invoice data\">" +
                                      "<Node Id=\"Total\" Label=\"Total\" Tracked=\"true\" />" +
                                      "<Node Id=\"Logo\" Type=\"Image\" />" +
                                      "<NodeCollection Id=\"Items\" XPath=\"Item\"><Node Id=\"Article\" XPath=\"@Name\" /></NodeCollection>" +
                                      "</InterfaceDescription></Configuration>";

        private static CustomContentSection Interfaces(CreationContext run)
        {
            var part = ServerPipeline.Store(run).GetCustomXmlPart<JalneTroDocumentPart>();
            part.CreateSections();
            return part.Sections.Single(s => s.Name == "Interfaces");
        }

        [Fact]
        public void InterfaceInputIsMappedToTextImageAndCollectionNodes()
        {
            var input = XElement.Parse("<Arguments><Interface Name=\"Invoice\"><Node Id=\"Total\" Value=\"12.50\" /><Node Id=\"Logo\">iVBORw0KGgo=</Node>" +
                                       "<Item Name=\"Pen\" /><Item Name=\"Ink\" /></Interface></Arguments>");

            var run = ServerPipeline.Run(Config, input);

            Assert.Equal(ExecutionResultType.OK, run.Result.GetResultType());
            var group = Interfaces(run).DataNodeGroups.Single();
            Assert.Equal(new[] { "Invoice", "Invoice data" }, new[] { group.Id, group.Label });
            var total = (TextNode)group.DataNodes.Single(n => n.Id == "Total");
            Assert.Equal("12.50", total.Text);
            Assert.True(total.Tracked);
            Assert.Equal("iVBORw0KGgo=", ((ImageNode)group.DataNodes.Single(n => n.Id == "Logo")).ImageBase64);
            var items = (CollectionNode)group.DataNodes.Single(n => n.Id == "Items");
            Assert.Equal(new[] { "Pen", "Ink" }, items.Elements.Select(e => ((TextNode)e.DataNodes.Single()).Text));
        }

        [Fact]
        public void ItemAndValueXPathAreUsedForEveryCollectionRow()
        {
            var config = "<Configuration><InterfaceDescription Name=\"Invoice\" ItemXPath=\"Node[@Id='{0}']\" ValueXPath=\"@Value\">" +
                         "<NodeCollection Id=\"Items\" XPath=\"Item\"><Node Id=\"Article\" /></NodeCollection>" +
                         "</InterfaceDescription></Configuration>";
            var input = XElement.Parse("<Arguments><Interface Name=\"Invoice\"><Item><Node Id=\"Article\" Value=\"Pen\" /></Item>" +
                                       "<Item><Node Id=\"Article\" Value=\"Ink\" /></Item></Interface></Arguments>");

            var items = (CollectionNode)Interfaces(ServerPipeline.Run(config, input)).DataNodeGroups.Single().DataNodes.Single();

            Assert.Equal(new[] { "Pen", "Ink" }, items.Elements.Select(e => ((TextNode)e.DataNodes.Single()).Text));
        }

        [Fact]
        public void UnconfiguredInterfaceIsSkippedWithAWarning()
        {
            var run = ServerPipeline.Run(Config, XElement.Parse("<Arguments><Interface Name=\"Order\"><Node Id=\"Total\" Value=\"1\" /></Interface></Arguments>"));

            Assert.Equal(ExecutionResultType.OK, run.Result.GetResultType());
            Assert.Contains(run.Result.GetMessages(LogMessageType.Warning), m => m.Message.Contains("\"Order\" but no configuration was found"));
            Assert.Empty(Interfaces(run).DataNodeGroups);
        }

        [Fact]
        public void MissingInputGivesPlaceholdersInDesignModeAndAWarningOtherwise()
        {
            var design = ServerPipeline.Run(Config.Replace("<Node Id=\"Total\" Label=\"Total\" Tracked=\"true\" />", "<Node Id=\"Total\">0.00</Node>"), command: "DesignData");
            var initial = ServerPipeline.Run(Config);

            Assert.Equal("0.00", ((TextNode)Interfaces(design).DataNodeGroups.Single().DataNodes.Single(n => n.Id == "Total")).Text);
            Assert.Contains(initial.Result.GetMessages(LogMessageType.Warning), m => m.Message.Contains("input did not contain any interface"));
            Assert.Empty(Interfaces(initial).DataNodeGroups);
        }
    }
}
