using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using JalneTro.Core.AddressProviders;
using Microsoft.Practices.Prism.Logging;
using Xunit;

namespace JalneTro.Core.Tests
{
    public class AddressSearchProviderTests
    {
        private class TestProvider : BaseAddressSearchProvider
        {
            public static T Value<T>(XElement configuration, string name, T defaultValue) => GetConfigurationValue(configuration, name, defaultValue);

            public static string Value(XElement configuration, string name) => GetConfigurationValue(configuration, name);

            public static T Attribute<T>(XElement configuration, string name) => GetAttributeValue<T>(configuration, name);

            public string Resource(string name) => GetConfigurationFromResource(name);

            public void Log(ILoggerFacade logger, string format, params object[] args) => Debug(logger, format, args);
        }

        private class ListLogger : ILoggerFacade
        {
            public readonly List<string> Messages = new List<string>();

            public void Log(string message, Category category, Priority priority) => Messages.Add(message);
        }

        [Fact]
        public void InitReadsTheSharedSettingsOfTheConfiguration()
        {
            var provider = new TestProvider();
            provider.Init(XElement.Parse(@"<AddressProvider id='x' active='true' order='3'>
  <Uri>https://addresses.example/api</Uri><Timeout>2500</Timeout><MaxResults>20</MaxResults><Debug>true</Debug>
  <DetailsColumnMapping>./Person/LastName</DetailsColumnMapping>
  <VisibilityWhiteList><Sid>S-1-5-21-1</Sid><Sid>S-1-5-21-2</Sid></VisibilityWhiteList>
  <Mapping Type='Contact'><Map Source='name' Target='LastName'/></Mapping>
  <SearchParameters>
    <SearchParameter Name='city' Label='City' Type='String' Sort='2'/>
    <SearchParameter Name='name' Label='Name' Type='String' Length='50' Sort='1'><Field Name='LastName'/><Field Name='FirstName'/></SearchParameter>
  </SearchParameters>
</AddressProvider>"));

            var properties = provider.Properties;
            Assert.True(provider.IsActive);
            Assert.Equal(3, provider.Order);
            Assert.Equal(new[] { "S-1-5-21-1", "S-1-5-21-2" }, provider.VisibilityWhiteList);
            Assert.Equal("https://addresses.example/api", properties.Uri);
            Assert.Equal(2500, properties.Timeout);
            Assert.Equal(20, properties.MaxResults);
            Assert.True(properties.Debug);
            Assert.Equal("./Person/LastName", properties.DetailsColumnMapping);
            Assert.Equal("Contact", properties.Mapping.Type);
            Assert.Equal(new[] { "name", "city" }, properties.SearchParameters.Select(x => x.Name));
            Assert.Equal(new[] { "LastName", "FirstName" }, properties.SearchParameters[0].Fields);
            Assert.Equal(new[] { "city" }, properties.SearchParameters[1].Fields);
        }

        [Fact]
        public void InitFallsBackToDefaultsForMissingOrUnconvertibleSettings()
        {
            var provider = new TestProvider();
            provider.Init(XElement.Parse("<AddressProvider id='x'><Timeout>soon</Timeout></AddressProvider>"));

            var properties = provider.Properties;
            Assert.False(provider.IsActive);
            Assert.Empty(provider.VisibilityWhiteList);
            Assert.Null(properties.Uri);
            Assert.Equal(10000, properties.Timeout);
            Assert.Equal(100, properties.MaxResults);
            Assert.Null(properties.Mapping);
            Assert.Empty(properties.SearchParameters);
        }

        [Fact]
        public void ConfigurationHelpersGiveTheDefaultForMissingOrUnconvertibleValues()
        {
            var configuration = XElement.Parse("<C flag='yes'><Max>7</Max><Name></Name><ApiKey>a</ApiKey><ApiKey>b</ApiKey></C>");

            Assert.Equal(7, TestProvider.Value(configuration, "Max", 1));
            Assert.Equal(1, TestProvider.Value(configuration, "Missing", 1));
            Assert.False(TestProvider.Value(configuration, "Name", false));
            Assert.Equal("", TestProvider.Value(configuration, "Name"));
            Assert.Null(TestProvider.Value(configuration, "Missing"));
            Assert.Equal("yes", TestProvider.Attribute<string>(configuration, "flag"));
            Assert.False(TestProvider.Attribute<bool>(configuration, "flag"));
            Assert.Null(new TestProvider().Resource("No.Such.Resource.xml"));
        }

        [Fact]
        public void DebugLogsOnlyInDebugModeAndKeepsBracesWithoutArguments()
        {
            var logger = new ListLogger();
            var provider = new TestProvider();
            provider.Log(logger, "before Init {0}", 1);

            provider.Init(XElement.Parse("<AddressProvider><Debug>true</Debug></AddressProvider>"));
            provider.Log(logger, "query: {0}", "select");
            provider.Log(logger, "Placeholder {Name} was not found");

            Assert.Equal(new[] { "query: select", "Placeholder {Name} was not found" }, logger.Messages);
        }
    }
}
