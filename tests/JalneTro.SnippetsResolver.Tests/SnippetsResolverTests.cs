using System.Linq;
using System.Xml.Linq;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Document;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;

namespace JalneTro.SnippetsResolver.Tests
{
    public class SnippetsResolverTests
    {
        [Fact]
        public void ExportedAsClientModuleItStoresTheRequestedSnippets()
        {
            var run = ClientPipeline.Run(null, XElement.Parse("<Arguments><Snippet bookmark='Closing' type='OpenXml' /></Arguments>"));

            Assert.IsType<Snippets.Resolver.SnippetsResolverModule>(ClientPipeline.Module);
            Assert.Equal(new[] { "JalneTro.Shared.DocumentFunction.IFunctionModule:SnippetsResolver", "Microsoft.Practices.Prism.Modularity.IModule:SnippetsResolver" }, ClientPipeline.Exports);
            Assert.Equal(ExecutionResultType.OK, run.Result.GetResultType());
            Assert.Equal(new[] { "Closing" }, ClientPipeline.Store(run).GetCustomXmlPart<JalneTroSnippetsPart>().Snippets.Select(s => s.Bookmark));
        }
    }
}
