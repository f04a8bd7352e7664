using System;
using System.Linq;
using AbacusService;
using AddressProvider.AbacusAddressProvider.AbacusService_2014;
using AddressProvider.AbacusAddressProvider.Models;
using JalneTro.Shared.Contact;
using Microsoft.Practices.Prism.Logging;
using Xunit;
using static JalneTro.Loopback;

namespace AddressProvider.AbacusAddressProvider.Tests
{
    /// <summary>
    /// The provider's back-end calls as its search runs them (ping, login, find, logout), against the replacement
    /// service. The provider class and its search mask view model implement WPF members and don't load under Mono.
    /// </summary>
    public class AddressWrapperTests : IDisposable
    {
        private readonly string uri = $"http://127.0.0.1:{FreePort()}/abacus/";
        private readonly AddressService service;

        public AddressWrapperTests()
        {
            service = new AddressService(uri);
        }

        public void Dispose() => service.Dispose();

        private static SearchParamModel[] Key(string name, string type, object value) =>
            new[] { new SearchParamModel { Name = name, Type = type, Value = value } };

        private AddressWrapper LoggedIn()
        {
            var wrapper = new AddressWrapper(uri, new TraceLogger());
            Assert.True(wrapper.Ping());
            Assert.True(wrapper.Login(AddressService.UserName, AddressService.Password, AddressService.Mandant));
            return wrapper;
        }

        [Fact]
        public void FindGivesTheAddressesFromTheKeyOnAsContacts()
        {
            var wrapper = LoggedIn();
            var bookmark = string.Empty;

            var contacts = wrapper.Find(Key("Name", "String", "mu"), 2, ref bookmark).ToList();

            Assert.Equal(2, contacts.Count);
            Assert.Equal(string.Empty, bookmark);
            var person = contacts[0].Person;
            Assert.Equal(AddressTypEnum.PersonData, contacts[0].AddressType);
            Assert.Equal(new[] { "Muster", "Hans", "Musterweg 1", "3000", "Bern" },
                new[] { person.LastName, person.FirstName, person.Address.Street, person.Address.City.ZipCode, person.Address.City.Name });
            Assert.Contains(person.Communication, c => c.Type == PersonCommunicationTypeEnum.Email_direct && c.Value == "hans.muster@example.ch");
            var company = contacts[1].Company;
            Assert.Equal(AddressTypEnum.CompanyData, contacts[1].AddressType);
            Assert.Equal(new[] { "Weber Bau AG" }, company.CompanyName.Lines);
            Assert.Equal(new[] { "Industriestrasse 20", "9000", "St. Gallen" },
                new[] { company.Address.Street, company.Address.City.ZipCode, company.Address.City.Name });
            Assert.Equal(new[] { "071 255 55 55", "071 255 55 56" },
                company.Communication.Where(c => c.Type == CompanyCommunicationTypeEnum.Phone_central).Select(c => c.Value));

            // A key after the last address of the index finds none.
            Assert.Empty(wrapper.Find(Key("Name", "String", "Zz"), 2, ref bookmark));
            Assert.True(wrapper.Logout());
        }

        [Theory]
        [InlineData(1, "AddressNumber", "Long", "1004", "Muster", "Weber Bau AG")]
        [InlineData(5, "ModificationDate", "Date", "2015-01-01", "Huber Treuhand AG", "Muster")]
        public void FindSendsNumberAndDateKeys(int index, string name, string type, string value, string first, string second)
        {
            var wrapper = LoggedIn();
            var bookmark = string.Empty;

            var contacts = wrapper.Find(Key(name, type, value), index, ref bookmark);

            Assert.Equal(new[] { first, second }, contacts.Select(c => c.Person.LastName ?? c.Company.CompanyName.Lines.Single()));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ARefusedLoginOrAnUnreachableServiceFails(bool unreachable)
        {
            var wrapper = new AddressWrapper(unreachable ? $"http://127.0.0.1:{FreePort()}/abacus/" : uri, new TraceLogger());

            Assert.Equal(!unreachable, wrapper.Ping());
            Assert.False(wrapper.Login(AddressService.UserName, "wrong password", AddressService.Mandant));
        }
    }
}
