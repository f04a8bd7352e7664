using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;

namespace JalneTro.Server.CustomXmlPartsInjector.Tests
{
    public class CustomXmlPartsInjectorTests
    {
        private const string Config = "<Configuration><Parts><Part><a xmlns=\"urn:a\">1</a></Part><Part><b xmlns=\"urn:b\" /></Part></Parts></Configuration>";

        private static string[] CustomXmlParts(CreationContext run)
        {
            using (var doc = WordprocessingDocument.Open(new MemoryStream(run.ResultData.Data.GetCurrentTemplateData<byte[]>()), false))
                return doc.MainDocumentPart.CustomXmlParts.Select(p => XDocument.Load(p.GetStream()).Root.ToString(SaveOptions.DisableFormatting)).ToArray();
        }

        [Fact]
        public void ConfiguredPartsAreAddedToTheDocx()
        {
            var run = ServerPipeline.Run(Config);

            Assert.Equal(ExecutionResultType.OK, run.Result.GetResultType());
            Assert.Equal(new[] { "<a xmlns=\"urn:a\">1</a>", "<b xmlns=\"urn:b\" />" }, CustomXmlParts(run));
        }

        [Theory]
        [InlineData(true, "<c xmlns=\"urn:c\" />")]
        [InlineData(false, "<a xmlns=\"urn:a\">1</a>|<b xmlns=\"urn:b\" />")]
        public void ArgumentsForThisFunctionIdReplaceTheConfiguredParts(bool ownId, string expected)
        {
            var args = XElement.Parse("<Arguments><Part><c xmlns=\"urn:c\" /></Part></Arguments>");

            var run = ServerPipeline.Run(Config, args, argumentsId: ownId ? null : Guid.NewGuid().ToString());

            Assert.Equal(expected.Split('|'), CustomXmlParts(run));
        }

        [Fact]
        public void NoPartsLeavesTheDocumentWithAWarning()
        {
            var run = ServerPipeline.Run("<Configuration />");

            Assert.Equal(ExecutionResultType.OK, run.Result.GetResultType());
            Assert.Single(run.Result.GetMessages(LogMessageType.Warning));
            Assert.Empty(CustomXmlParts(run));
        }
    }
}
