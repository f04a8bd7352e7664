using System.Linq;
using System.Xml.Linq;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.Shared.DocumentFunction.BuiltIn;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;

namespace JalneTro.Shared.Tests
{
    public class DocumentFunctionTests
    {
        private class Module : UnknownDocumentFunctionModule
        {
            public override string DefaultConfiguration => GetDefaultConfigurationFromResource("JalneTro.Shared.Tests.defaultconfig.xml", true);

            public string Current(string template) => GetCurrentConfiguration(template);
        }

        [Fact]
        public void DefaultConfigurationComesFromTheModulesResource()
        {
            var module = new Module();

            Assert.Contains("a&amp;#x0A;b", module.DefaultConfiguration);
            Assert.Equal(module.DefaultConfiguration, module.Current(null));
            Assert.Equal("", module.Current(""));
            Assert.Equal(ExecutionResultType.OK, module.Execute(null, null, null).GetResultType());
            Assert.Equal("3f2504e0-4f89-11d3-9a0c-0305e82c3301", ((IDocumentFunction)module.SetId(System.Guid.Parse("3f2504e0-4f89-11d3-9a0c-0305e82c3301"))).Id);
        }

        [Fact]
        public void MergedConfigurationKeepsExistingScriptNodes()
        {
            var merged = new Module().MergeConfiguration(
                "<C><Script><CustomDataNode id=\"a\">old</CustomDataNode><CustomDataNode id=\"b\">kept</CustomDataNode></Script></C>",
                "<C><Script><CustomDataNode id=\"a\">new</CustomDataNode></Script><X /></C>", null);

            var script = XDocument.Parse(merged.Value).Root;
            Assert.Equal(new[] { "new", "kept" }, script.Element("Script").Elements().Select(e => e.Value));
            Assert.NotNull(script.Element("X"));
        }

        [Fact]
        public void MalformedConfigurationFailsValidation()
        {
            var module = new Module();

            Assert.Equal(ExecutionResultType.OK, module.ValidateConfiguration("<C />").GetResultType());
            Assert.Equal(ExecutionResultType.Error, module.ValidateConfiguration("<C>").GetResultType());
        }
    }
}
