using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AddressProvider.NestAddressProvider.BasisService2018;
using AddressProvider.NestAddressProvider.Client;
using JalneTro.Extensions.AddressProvider.Contact;
using JalneTro.Scripting.Mapping;
using JalneTro.Scripting.Mapping.Sources;
using JalneTro.Shared.Contact;
using BasisService = NestService.BasisService;
using Xunit;
using static JalneTro.Loopback;

namespace AddressProvider.NestAddressProvider.Tests
{
    /// <summary>
    /// Every IAddressSearchProvider names WPF types (Icon, SearchMask), so under Mono the provider class does not
    /// load; these tests drive what lies beneath it: the Nest client against the replacement service, and the
    /// provider's embedded default mapping over the result, as SearchMaskViewModelBuilder.ConvertToContactList runs it.
    /// </summary>
    public class NestAddressProviderTests : IDisposable
    {
        private readonly string uri = $"http://127.0.0.1:{FreePort()}/BasisService";
        private readonly BasisService service;

        public NestAddressProviderTests()
        {
            service = new BasisService(uri);
        }

        public void Dispose() => service.Dispose();

        private static List<ContactItem> Search(string uri, string password, FindSubjektKontaktpersonRequest request)
        {
            using (var client = new NestClient(uri, BasisService.UserName, password))
            {
                var result = client.FindSubjektKontaktperson(request);
                using (var stream = typeof(NestClient).Assembly.GetManifestResourceStream("AddressProvider.NestAddressProvider.ViewModels.DefaultMapping.xml"))
                {
                    var mapping = new XElement("wrapper", XElement.Load(stream)).GetMapping().ToParsedMapping();
                    return result.Select(entry =>
                    {
                        var contact = new ContactItem { Labels = new List<int>() };
                        Mapper.Map(mapping, new DictionarySource(entry.ToDictionary<object>(x => x)), contact, ContactMapping.ContactMapFunction);
                        return contact;
                    }).ToList();
                }
            }
        }

        [Fact]
        public void SearchFindsAndMapsTheMatchingActiveContactPersons()
        {
            // Rolf Meier's address is inactive: without "all address types" he is not found.
            var contacts = Search(uri, BasisService.Password, new FindSubjektKontaktpersonRequest { Name = "meier", AlleAdressarten = 0 });

            Assert.Equal(new[] { "Anna", "Peter" }, contacts.Select(c => c.Person.FirstName));
            var anna = contacts[0];
            Assert.Equal(AddressTypEnum.PersonData, anna.AddressType);
            Assert.Equal(new[] { "Frau", "Meier", "Bahnhofstrasse 5", "8001", "Zürich" },
                new[] { anna.Person.Salutation, anna.Person.LastName, anna.Person.Address.Street, anna.Person.Address.City.ZipCode, anna.Person.Address.City.Name });
            Assert.Equal(new DateTime(1980, 4, 12), anna.Person.Birthday);
            Assert.Equal(new[] { "anna.meier@example.ch" }, anna.Person.Communication.Where(c => c.Type == PersonCommunicationTypeEnum.Email_direct).Select(c => c.Value));
            Assert.Equal("4711", anna.AddressProviderData.Single().Id);
            Assert.Equal("Wohnadresse", anna.ExtendentFields.Single(f => f.Key == "Dynamic.Adressart").Value);
            var peter = contacts[1];
            Assert.Equal(AddressTypEnum.CompanyAndPersonData, peter.AddressType);
            Assert.Equal(new[] { "Meier Treuhand AG" }, peter.Company.CompanyName.Lines);

            Assert.Empty(Search(uri, BasisService.Password, new FindSubjektKontaktpersonRequest { Name = "Meier", Vorname = "Zora" }));
        }

        /// <summary>The search turns any exception into the provider's error event with its message.</summary>
        [Theory]
        [InlineData(false, "wrong password")]
        [InlineData(true, BasisService.Password)]
        public void ARefusedLoginOrAnUnreachableServiceFailsTheSearch(bool unreachable, string password)
        {
            var target = unreachable ? $"http://127.0.0.1:{FreePort()}/BasisService" : uri;

            Assert.ThrowsAny<Exception>(() => Search(target, password, new FindSubjektKontaktpersonRequest { Name = "Meier" }));
        }
    }
}
