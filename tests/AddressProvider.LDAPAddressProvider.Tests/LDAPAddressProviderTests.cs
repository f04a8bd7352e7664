using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using AddressProvider.LDAPAddressProvider.ViewModels;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Converter;
using Xunit;
using static JalneTro.Loopback;

namespace AddressProvider.LDAPAddressProvider.Tests
{
    /// <summary>
    /// Debian's slapd on 127.0.0.1 in a temporary directory, loaded with three persons. The schema adds the
    /// Active Directory attributes the provider's default search filter names.
    /// </summary>
    public sealed class Slapd : IDisposable
    {
        public const string Base = "dc=example,dc=org";
        public const string RootDn = "cn=admin," + Base;
        public const string Password = "secret";
        public const string Zurich = "cn=Zürich,ou=Groups," + Base;

        private const string Config = @"include /etc/ldap/schema/core.schema
include /etc/ldap/schema/cosine.schema
include /etc/ldap/schema/inetorgperson.schema
attributetype ( 1.3.6.1.4.1.99999.1.1 NAME 'company' SUP name )
attributetype ( 1.3.6.1.4.1.99999.1.2 NAME 'userPrincipalName' SUP name )
attributetype ( 1.3.6.1.4.1.99999.1.3 NAME 'memberOf' SUP distinguishedName )
objectclass ( 1.3.6.1.4.1.99999.2.1 NAME 'directoryUser' AUXILIARY MAY ( company $ userPrincipalName $ memberOf ) )
modulepath /usr/lib/ldap
moduleload back_mdb
database mdb
suffix """ + Base + @"""
rootdn """ + RootDn + @"""
rootpw " + Password + @"
";

        private const string Data = @"dn: " + Base + @"
objectClass: dcObject
objectClass: organization
o: Example
dc: example

dn: cn=Anna Meier," + Base + @"
objectClass: inetOrgPerson
objectClass: directoryUser
cn: Anna Meier
givenName: Anna
sn: Meier
company: Meier Treuhand AG
streetAddress: Bahnhofstrasse 5
postalCode: 8001
l: Zürich
memberOf: " + Zurich + @"

dn: cn=Peter Meier," + Base + @"
objectClass: inetOrgPerson
objectClass: directoryUser
cn: Peter Meier
givenName: Peter
sn: Meier
company: Meier Bau (Bern) AG
streetAddress: Marktgasse 1
postalCode: 3011
l: Bern
memberOf: cn=Bern,ou=Groups," + Base + @"

dn: cn=Rolf Keller," + Base + @"
objectClass: inetOrgPerson
objectClass: directoryUser
cn: Rolf Keller
sn: Keller
l: Zürich
memberOf: " + Zurich + @"
";

        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly Process slapd;

        public Slapd()
        {
            Directory.CreateDirectory(Path.Combine(dir, "db"));
            File.WriteAllText(Path.Combine(dir, "slapd.conf"), Config + "directory " + Path.Combine(dir, "db") + "\n");
            File.WriteAllText(Path.Combine(dir, "data.ldif"), Data);
            Port = FreePort();
            var url = $"ldap://127.0.0.1:{Port}/";
            slapd = Process.Start(new ProcessStartInfo("/usr/sbin/slapd", $"-d 0 -f {dir}/slapd.conf -h {url}") { UseShellExecute = false });
            for (var i = 0; !Listens(Port); i++)
            {
                if (i == 100 || slapd.HasExited)
                {
                    throw new InvalidOperationException("slapd did not start");
                }
                Thread.Sleep(100);
            }
            using (var ldapadd = Process.Start(new ProcessStartInfo("ldapadd", $"-x -H {url} -D {RootDn} -w {Password} -f {dir}/data.ldif") { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                ldapadd.StandardOutput.ReadToEnd();
                ldapadd.WaitForExit();
                Assert.Equal(0, ldapadd.ExitCode);
            }
        }

        public int Port { get; }

        private static bool Listens(int port)
        {
            try
            {
                using (new TcpClient("127.0.0.1", port))
                {
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            slapd.Kill();
            slapd.WaitForExit();
            Directory.Delete(dir, true);
        }
    }

    /// <summary>
    /// The provider class does not load under Mono (its IAddressSearchProvider members name WPF types), and the search
    /// runs in SearchMaskViewModel.Search, which calls the provider. These tests run that search's steps beneath it:
    /// the default SearchFilter of Init filled with the inputs through the view model's own EscapeFilterValue,
    /// DirectoryEntry/DirectorySearcher against slapd, each result as a Contact element of its attributes' first
    /// values (the byte[] and date rewrites do not touch these values), and the embedded default ContactMapping.
    /// </summary>
    public class LDAPAddressProviderTests : IClassFixture<Slapd>
    {
        private const string SearchFilter =
            "(&(objectClass=person)(memberOf={0})(|(!(company=*))(company={1}*))(|(!(givenName=*))(givenName={2}*))(|(!(sn=*))(sn={3}*))(|(!(streetAddress=*))(streetAddress={4}*))(|(!(postalCode=*))(postalCode={5}*))(|(!(l=*))(l={6}*))(|(!(userPrincipalName=*))(userPrincipalName={7}*)))";

        private static readonly MethodInfo EscapeFilterValue =
            typeof(SearchMaskViewModel).GetMethod("EscapeFilterValue", BindingFlags.NonPublic | BindingFlags.Static);

        private readonly Slapd slapd;

        public LDAPAddressProviderTests(Slapd slapd)
        {
            this.slapd = slapd;
        }

        private List<ContactItem> Search(string addressbook, string company = "", string lastName = "", string city = "",
            string password = Slapd.Password, int? port = null)
        {
            var ldapConnection = new DirectoryEntry($"LDAP://127.0.0.1:{port ?? slapd.Port}/{Slapd.Base}")
            {
                AuthenticationType = AuthenticationTypes.None, Username = Slapd.RootDn, Password = password
            };
            var inputs = new[] { addressbook, company, "", lastName, "", "", city, "" }
                .Select(value => EscapeFilterValue.Invoke(null, new object[] { value })).ToArray();
            var searcher = new DirectorySearcher(ldapConnection, string.Format(SearchFilter, inputs)) { SizeLimit = 1000, PageSize = 0 };

            var contactList = new XDocument(new XElement("ContactList"));
            foreach (SearchResult sr in searcher.FindAll())
            {
                var contact = new XElement("Contact");
                foreach (string pName in sr.Properties.PropertyNames)
                {
                    var value = Convert.ToString(sr.Properties[pName][0]);
                    if (value.All(XmlConvert.IsXmlChar))
                    {
                        contact.Add(new XElement(pName, value));
                    }
                }
                contactList.Root.Add(contact);
            }
            return ContactMappingConverter.Convert(contactList, XElement.Parse(Resource.ContactMapping), null).ContactItems;
        }

        [Fact]
        public void SearchInAllAddressBooksFindsTheMatchingPersonsMappedToContacts()
        {
            var contacts = Search("*", lastName: "meier");

            Assert.Equal(new[] { "Anna Meier", "Peter Meier" }, contacts.Select(c => c.Company.CompanyName.Lines.Single()));
            var anna = contacts[0];
            Assert.Equal(AddressTypEnum.CompanyData, anna.AddressType);
            Assert.Equal(new[] { "Bahnhofstrasse 5", "8001", "Zürich" },
                new[] { anna.Company.Address.Street, anna.Company.Address.City.ZipCode, anna.Company.Address.City.Name });

            Assert.Empty(Search("*", lastName: "Meier", city: "Basel"));
        }

        /// <summary>
        /// The address book's id goes into memberOf; parentheses in the input are escaped; an entry lacking an
        /// attribute passes its field.
        /// </summary>
        [Theory]
        [InlineData(Slapd.Zurich, "", "Anna Meier|Rolf Keller")]
        [InlineData("*", "Meier Bau (Bern)", "Peter Meier|Rolf Keller")]
        public void TheAddressBookAndTheInputsNarrowTheSearch(string addressbook, string company, string expected)
        {
            Assert.Equal(expected.Split('|'), Search(addressbook, company).Select(c => c.Company.CompanyName.Lines.Single()));
        }

        /// <summary>Search turns any exception into the provider's error event (MessageBoxTextSearchError).</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AWrongPasswordOrAnUnreachableServerFailsTheSearch(bool unreachable)
        {
            Assert.ThrowsAny<Exception>(() => unreachable ? Search("*", port: FreePort()) : Search("*", password: "wrong"));
        }
    }
}
