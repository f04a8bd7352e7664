using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using AddressProvider.DynamicsNavisionAddressProvider.NavisionODataContactsService;
using Xunit;
using static JalneTro.Loopback;

namespace AddressProvider.DynamicsNavisionAddressProvider.Tests
{
    /// <summary>
    /// Every IAddressSearchProvider names WPF types (Icon, SearchMask), so under Mono the provider class does not
    /// load; these tests drive what lies beneath its search: the generated NAV context querying the replacement's
    /// ContactsJalneTro feed for the configured company, with the configured credentials, as DoSearch calls it.
    /// </summary>
    public class DynamicsNavisionAddressProviderTests : IDisposable
    {
        private readonly string uri = $"http://127.0.0.1:{FreePort()}/DynamicsNAV/OData/";
        private readonly NavisionService.NavisionService service;

        public DynamicsNavisionAddressProviderTests()
        {
            service = new NavisionService.NavisionService(uri);
        }

        public void Dispose() => service.Dispose();

        private static List<ContactsJalneTro> Query(string uri, string password, string companyName)
        {
            var ctx = new NAV(new Uri(uri))
            {
                Credentials = new NetworkCredential { UserName = NavisionService.NavisionService.UserName, Password = password }
            };
            return (ctx.CreateQuery<ContactsJalneTro>("ContactsJalneTro").AddQueryOption("company", companyName).Execute() as IEnumerable<ContactsJalneTro>).ToList();
        }

        [Fact]
        public void QueryReadsTheContactsOfTheConfiguredCompany()
        {
            var contacts = Query(uri, NavisionService.NavisionService.Password, "CRONUS AG");

            Assert.Equal(new[] { "KT000010", "KT000020" }, contacts.Select(c => c.No));
            var company = contacts[0];
            Assert.Equal(new[] { "Company", "Muster Treuhand AG", "Abteilung Recht", "Bahnhofstrasse 5", "8001", "Zürich", "CH", "044 111 11 11", "info@muster-treuhand.ch", "www.muster-treuhand.ch" },
                new[] { company.Type, company.Name, company.Name_2, company.Address, company.Post_Code, company.City, company.Country_Region_Code, company.Phone_No, company.E_Mail, company.Home_Page });
            var person = contacts[1];
            Assert.Equal(new[] { "Person", "Anna", "Meier", "Marktgasse 10", "Bern", "079 222 22 22", "" },
                new[] { person.Type, person.First_Name, person.Name, person.Address, person.City, person.Mobile_Phone_No, person.Fax_No });

            Assert.Empty(Query(uri, NavisionService.NavisionService.Password, "CRONUS Schweiz AG"));
        }

        /// <summary>The search turns any exception into the provider's error event.</summary>
        [Theory]
        [InlineData(false, "wrong password")]
        [InlineData(true, NavisionService.NavisionService.Password)]
        public void ARefusedLoginOrAnUnreachableServiceFailsTheQuery(bool unreachable, string password)
        {
            var target = unreachable ? $"http://127.0.0.1:{FreePort()}/DynamicsNAV/OData/" : uri;

            Assert.ThrowsAny<Exception>(() => Query(target, password, "CRONUS AG"));
        }
    }
}
