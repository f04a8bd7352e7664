using System;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using AddressProvider.ZefixAddressProvider.ZefixService;
using JalneTro.Shared.Contact;
using Xunit;
using ZefixService;
using static JalneTro.Loopback;

namespace AddressProvider.ZefixAddressProvider.Tests
{
    /// <summary>
    /// ZefixAddressProvider implements IAddressSearchProvider with WPF types (Icon, SearchMask), which Mono cannot load, so
    /// neither the provider nor its search mask's view model, which runs the search through it, runs here. The search's
    /// steps beneath them run as SearchMaskViewModel.SearchRequest takes them: the generated client on the binding it builds,
    /// against the replacement service, then the view model's own error check and contact mapping.
    /// </summary>
    public class ZefixAddressProviderTests : IDisposable
    {
        private static readonly Type ViewModel = typeof(ZefixServicePortTypeClient).Assembly.GetType("AddressProvider.ZefixAddressProvider.ViewModel.SearchMaskViewModel");
        private readonly string uri = $"http://127.0.0.1:{FreePort()}/zefix/";
        private readonly RegisterService service;

        public ZefixAddressProviderTests()
        {
            service = new RegisterService(uri);
        }

        public void Dispose() => service.Dispose();

        [Fact]
        public void SearchByNameFindsTheActiveCompaniesWhoseFullEntriesMapToContacts()
        {
            var client = Client(uri, RegisterService.Password);
            var found = client.SearchByName(new searchByNameRequest { name = "muster", active = true });
            Assert.Null(Call<string>("CheckForError", found));

            var contacts = ((shortResponseResult)found.Item).companyInfo
                .Select(c => Call<ContactItem>("CreateContact", ((fullResponseTypeResult)client.GetByCHidFull(new getByCHidRequestType { chid = c.chid }).Item).companyInfo.First()))
                .ToList();

            Assert.Equal(new[] { "Muster Bau AG", "Muster Treuhand GmbH" }, contacts.Select(c => c.Company.CompanyName.Lines.Single()));
            var bau = contacts[0];
            Assert.Equal("Muster Construction SA", bau.Company.Supplement);
            Assert.Equal("Bahnhofstrasse 12", bau.Company.Address.Street);
            Assert.Equal("8001", bau.Company.Address.City.ZipCode);
            Assert.Equal("Zürich", bau.Company.Address.City.Name);
            Assert.Equal("CH", bau.Company.Address.Country.ShortCode);
            Assert.Equal("Zürich", bau.ExtendentFields.Single(f => f.Key == "LegalSeat").Value);
            var data = bau.AddressProviderData.Single();
            Assert.Equal("CH-020.3.912.345-6", data.Id);
            Assert.Equal(new DateTime(2009, 4, 20), data.Published);
            Assert.Equal(new DateTime(2016, 3, 1), data.Updated);
            Assert.Equal("https://zefix.example.ch/firm/CH-020.3.912.345-6", data.Links.Single().Href);
            Assert.Null(contacts[1].Company.Supplement);
        }

        [Fact]
        public void SearchWithoutMatchFindsNothing()
        {
            var found = Client(uri, RegisterService.Password).SearchByName(new searchByNameRequest { name = "Xylophon", active = true });

            Assert.Null(Call<string>("CheckForError", found));
            Assert.Null(((shortResponseResult)found.Item).companyInfo);
        }

        [Fact]
        public void ATermTheRegisterRefusesGetsItsOwnMessage()
        {
            var found = Client(uri, RegisterService.Password).SearchByName(new searchByNameRequest { name = "mu", active = true });

            Assert.Equal("The search term is too short.", Call<string>("CheckForError", found));
        }

        /// <summary>The view model shows its general error message for any exception of the search.</summary>
        [Theory]
        [InlineData(false, "wrong")]
        [InlineData(true, RegisterService.Password)]
        public void ARefusedLoginOrAnUnreachableServiceFailsTheSearch(bool unreachable, string password)
        {
            var client = Client(unreachable ? $"http://127.0.0.1:{FreePort()}/zefix/" : uri, password);

            Assert.ThrowsAny<Exception>(() => client.SearchByName(new searchByNameRequest { name = "muster", active = true }));
        }

        /// <summary>The client as SearchMaskViewModel.SearchRequest makes it.</summary>
        private static ZefixServicePortTypeClient Client(string serviceUri, string password)
        {
            var binding = new BasicHttpBinding();
            binding.Security.Mode = BasicHttpSecurityMode.TransportCredentialOnly;
            binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
            binding.MaxReceivedMessageSize = 1000000;
            var client = new ZefixServicePortTypeClient(binding, new EndpointAddress(serviceUri));
            client.ClientCredentials.UserName.UserName = RegisterService.UserName;
            client.ClientCredentials.UserName.Password = password;
            return client;
        }

        private static T Call<T>(string method, object argument) => (T)ViewModel.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new[] { argument });
    }
}
