using System.Xml.Linq;
using JalneTro.DocumentEngine.Pipeline.Transformation;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;

namespace JalneTro.DocumentEngine.Pipeline.Tests
{
    public class TransformatorTests
    {
        private const string Xdt = "xmlns:xdt=\"http://schemas.microsoft.com/XML-Document-Transform\"";

        [Fact]
        public void XdtMergesIntoConfiguration()
        {
            var result = new Transformator().Transform(
                "<cfg><item key=\"a\" value=\"1\" /><item key=\"b\" value=\"1\" /></cfg>",
                "<cfg " + Xdt + "><item key=\"b\" value=\"9\" xdt:Transform=\"SetAttributes\" xdt:Locator=\"Match(key)\" /><item key=\"c\" xdt:Transform=\"Insert\" /></cfg>");

            Assert.Equal(ExecutionResultType.OK, result.GetResultType());
            var items = XDocument.Parse(result.Value).Root.Elements("item");
            Assert.Equal(new[] { "a=1", "b=9", "c=" }, System.Linq.Enumerable.Select(items, i => i.Attribute("key").Value + "=" + (string)i.Attribute("value")));
        }

        [Theory]
        [InlineData("<cfg>", "<cfg " + Xdt + " />")]
        [InlineData("<cfg />", "<cfg " + Xdt + " xdt:Transform=\"NoSuchTransform\" />")]
        public void BadInputGivesErrorResult(string config, string transform)
        {
            var result = new Transformator().Transform(config, transform);

            Assert.Equal(ExecutionResultType.Error, result.GetResultType());
            Assert.Null(result.Value);
        }
    }
}
