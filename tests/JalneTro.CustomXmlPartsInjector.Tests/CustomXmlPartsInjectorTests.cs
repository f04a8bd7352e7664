using System.IO;
using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;

namespace JalneTro.CustomXmlPartsInjector.Tests
{
    public class CustomXmlPartsInjectorTests
    {
        [Fact]
        public void ExportedAsClientModuleItAddsTheConfiguredParts()
        {
            var run = ClientPipeline.Run("<Configuration><Parts><Part><a xmlns=\"urn:a\">1</a></Part></Parts></Configuration>");

            Assert.IsType<CustomXmlPartsInjector>(ClientPipeline.Module);
            Assert.Equal(new[] { "JalneTro.Shared.DocumentFunction.IFunctionModule:CustomXmlPartsInjector", "Microsoft.Practices.Prism.Modularity.IModule:CustomXmlPartsInjector" }, ClientPipeline.Exports);
            Assert.Equal(ExecutionResultType.OK, run.Result.GetResultType());
            using (var doc = WordprocessingDocument.Open(new MemoryStream(run.ResultData.Data.GetCurrentTemplateData<byte[]>()), false))
                Assert.Equal("<a xmlns=\"urn:a\">1</a>", XDocument.Load(doc.MainDocumentPart.CustomXmlParts.Single().GetStream()).Root.ToString(SaveOptions.DisableFormatting));
        }
    }
}
