using System;
using System.Linq;
using System.Xml.Linq;
using JalneTro.Extensions.AddressProvider;
using JalneTro.Security.Cryptography;
using Xunit;

namespace JalneTro.Extensions.Tests
{
    public class AddressSearchQueryExTests
    {
        private const string Config =
            "<Config Url=\"http://127.0.0.1:8080/search\" MaxResults=\"20\" Timeout=\"soon\">" +
            "<SearchParameters>" +
            "<SearchParameter Name=\"City\" Label=\"Ort\" Sort=\"2\" />" +
            "<SearchParameter Name=\"Name\" Label=\"Name\" Sort=\"1\" Length=\"x\"><Field Name=\"LastName\" /><Field Name=\"\" /><Field Name=\"Company\" /></SearchParameter>" +
            "</SearchParameters></Config>";

        [Fact]
        public void ConfigAsXmlDecryptsAnEncryptedConfiguration()
        {
            using (var key = new PinnedArray(Secure.GetStrongRandom(32)))
            {
                var query = new AddressSearchQuery { Configuration = Secure.EncryptSecretString(key, Config) };

                var xml = query.ConfigAsXml(key);

                Assert.Equal("http://127.0.0.1:8080/search", xml.GetConfigAttributeValue<string>("Url"));
                Assert.Equal(20, xml.GetConfigAttributeValue("MaxResults", 5));
            }
        }

        [Fact]
        public void ConfigAsXmlRefusesAnUnencryptedConfiguration()
        {
            using (var key = new PinnedArray(Secure.GetStrongRandom(32)))
            {
                var query = new AddressSearchQuery { Configuration = new EncryptedString(Config) };

                Assert.Throws<ArgumentException>(() => query.ConfigAsXml(key));
            }
        }

        [Theory]
        [InlineData("Missing")]
        [InlineData("Timeout")]
        public void ConfigAttributeFallsBackToTheDefault(string name)
        {
            Assert.Equal(30, XElement.Parse(Config).GetConfigAttributeValue(name, 30));
        }

        [Fact]
        public void SearchParametersAreSortedAndListTheirFields()
        {
            var parameters = XElement.Parse(Config).GetSearchParameter().ToList();

            Assert.Equal(new[] { "Name", "City" }, parameters.Select(p => p.Name));
            Assert.True(parameters[0].Focused);
            Assert.Null(parameters[0].Length);
            Assert.Equal(new[] { "LastName", "Company" }, parameters[0].Fields);
            Assert.Equal(new[] { "City" }, parameters[1].Fields);
        }
    }
}
