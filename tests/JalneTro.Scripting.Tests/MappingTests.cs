using System.Collections.Generic;
using System.Xml.Linq;
using JalneTro.Scripting.Mapping;
using JalneTro.Scripting.Mapping.Sources;
using Xunit;

namespace JalneTro.Scripting.Tests
{
    public class MappingTests
    {
        private const string Config = @"<Config><Mapping Type='Contact'>
  <Map Source='first' Target='FirstName'/>
  <Map Source='first' SourceValue='ignored' Target='Precedence'/>
  <Map SourceValue='Company' Target='Kind'/>
  <Map Target='Full'><Map.SourceExpression>source('first') + ' ' + target('Kind')</Map.SourceExpression></Map>
  <Map SourceValue='yes' Target='Adult' When=""source('age') &gt;= 18""/>
  <If Condition=""target('Kind') === 'Company' &amp;&amp; oo('age') &gt; 18""><Map Source='age' Target='Age'/></If>
</Mapping></Config>";

        private static Dictionary<string, object> Run(string xml, Dictionary<string, object> input, bool throwOnNotFound = false)
        {
            var mapping = XElement.Parse(xml).GetMapping();
            var target = new Dictionary<string, object>();
            Mapper.Map(mapping.ToParsedMapping(), new DictionarySource(input), target, (k, v, t) => t[k] = v,
                throwOnNotFound: throwOnNotFound);
            return target;
        }

        [Fact]
        public void Map_AppliesSourceSourceValueExpressionWhenAndIf()
        {
            var target = Run(Config, new Dictionary<string, object> { ["first"] = "Anna", ["age"] = 20 });

            Assert.Equal("Anna", target["FirstName"]);
            Assert.Equal("Anna", target["Precedence"]);
            Assert.Equal("Company", target["Kind"]);
            Assert.Equal("Anna Company", target["Full"]);
            Assert.Equal("yes", target["Adult"]);
            Assert.Equal(20, target["Age"]);
        }

        [Fact]
        public void Map_FalseWhenAndIfLeaveTargetUnset()
        {
            var target = Run(Config, new Dictionary<string, object> { ["first"] = "Ben", ["age"] = 10 });

            Assert.False(target.ContainsKey("Adult"));
            Assert.False(target.ContainsKey("Age"));
            Assert.Equal("Ben Company", target["Full"]);
        }

        [Fact]
        public void Map_MissingSourceKeyThrowsOnlyWhenAsked()
        {
            const string xml = "<C><Mapping><Map Source='none' Target='T'/></Mapping></C>";

            Assert.Throws<KeyNotFoundException>(() => Run(xml, new Dictionary<string, object>(), true));
            var target = Run(xml, new Dictionary<string, object>());
            Assert.True(target.ContainsKey("T"));
            Assert.Null(target["T"]);
        }

        [Fact]
        public void ParseMapping_RejectsUnknownElementAndMissingMappingGivesNull()
        {
            Assert.Throws<System.NotSupportedException>(() => Mappings.ParseMapping("<Mapping><Bad/></Mapping>"));
            Assert.Null(new XElement("C").GetMapping());
        }

        [Theory]
        [InlineData("/r/@a", true, "1")]
        [InlineData("/r/e", true, "text")]
        [InlineData("count(/r/e)", true, 1.0)]
        [InlineData("string(/r/e)", true, "text")]
        [InlineData("/r/none", false, null)]
        [InlineData("///", false, null)]
        public void XmlSource_EvaluatesKeyAsXPath(string key, bool found, object expected)
        {
            var source = new XmlSource("<r a='1'><e>text</e></r>");

            Assert.Equal(found, source.TryGetValue(key, out var value));
            if (found)
            {
                Assert.Equal(expected, value);
            }
        }
    }
}
