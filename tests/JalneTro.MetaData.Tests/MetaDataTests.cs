using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.CustomProperties;
using DocumentFormat.OpenXml.Packaging;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;

namespace JalneTro.MetaData.Tests
{
    public class MetaDataTests
    {
        [Fact]
        public void ExportedAsClientModuleItWritesTheDocumentProperties()
        {
            var run = ClientPipeline.Run("<Configuration><Core><Subject>Offer</Subject></Core><Meta Name='Department'>Sales</Meta></Configuration>");

            Assert.IsType<MetaDataModule>(ClientPipeline.Module);
            Assert.Equal(new[] { "JalneTro.Shared.DocumentFunction.IFunctionModule:MetaData", "Microsoft.Practices.Prism.Modularity.IModule:MetaData" }, ClientPipeline.Exports);
            Assert.Equal(ExecutionResultType.OK, run.Result.GetResultType());
            using (var doc = WordprocessingDocument.Open(new MemoryStream(run.ResultData.Data.GetCurrentTemplateData<byte[]>()), false))
            {
                Assert.Equal("Offer", doc.PackageProperties.Subject);
                Assert.Equal("Sales", doc.CustomFilePropertiesPart.Properties.Elements<CustomDocumentProperty>().Single(p => p.Name == "Department").InnerText);
            }
        }
    }
}
