// Stand-in replacement for the Nest BasisService (http://talrodor.ch/webservices/ IBasisService), the back end of
// AddressProvider.NestAddressProvider: FindSubjektKontaktperson over SOAP 1.1 on a BasicHttpBinding with Basic
// authentication, as the client speaks it, checking the user against its own account and answering from its own
// small list of contact persons by the request's criteria.
using System;
using System.IdentityModel.Selectors;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Security;
using System.Xml.Serialization;

namespace NestService
{
    [ServiceContract(Name = "IBasisService", Namespace = BasisService.Ns)]
    public interface IBasisService
    {
        [OperationContract(Action = BasisService.Ns + "IBasisService/FindSubjektKontaktperson", ReplyAction = BasisService.Ns + "IBasisService/FindSubjektKontaktpersonResponse")]
        [XmlSerializerFormat]
        SubjektKontaktpersonListenEintrag[] FindSubjektKontaktperson(FindSubjektKontaktpersonRequest req);
    }

    [XmlType(Namespace = BasisService.Ns)]
    public class FindSubjektKontaktpersonRequest
    {
        public string Name { get; set; }
        public string Vorname { get; set; }
        [XmlElement(IsNullable = true)] public int? ID_Subjekt { get; set; }
        [XmlElement(IsNullable = true)] public DateTime? Geburtsdatum { get; set; }
        public string StrasseHaus { get; set; }
        public string PLZ { get; set; }
        public string Ortsname { get; set; }
        [XmlElement(IsNullable = true)] public int? AlleAdressarten { get; set; }
    }

    /// <summary>The fields of a list entry this replacement fills, in the contract's order.</summary>
    [XmlType(Namespace = BasisService.Ns)]
    public class SubjektKontaktpersonListenEintrag
    {
        public string AnzeigeName { get; set; }
        public int ID_Subjekt { get; set; }
        public string Firmenname { get; set; }
        public string Name { get; set; }
        public string Vorname { get; set; }
        public string Anrede { get; set; }
        public string Telefon { get; set; }
        public string Email { get; set; }
        public string StrasseHaus { get; set; }
        public string PLZ { get; set; }
        public string Ort { get; set; }
        [XmlElement(IsNullable = true)] public DateTime? Geburtsdatum { get; set; }
        public string Adressart { get; set; }
        [XmlIgnore] public bool Aktiv { get; set; }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class BasisService : IBasisService, IDisposable
    {
        public const string Ns = "http://talrodor.ch/webservices/";
        public const string UserName = "nest";
        public const string Password = "Nest-2018";

        private static readonly SubjektKontaktpersonListenEintrag[] Entries =
        {
            Entry(4711, null, "Meier", "Anna", "Frau", "Bahnhofstrasse 5", "8001", "Zürich", "1980-04-12", "031 111 11 11", "anna.meier@example.ch", "Wohnadresse", true),
            Entry(4712, "Meier Treuhand AG", "Meier", "Peter", "Herr", "Marktgasse 10", "3011", "Bern", null, "031 222 22 22", null, "Geschäftsadresse", true),
            Entry(4713, null, "Meier", "Rolf", "Herr", "Alte Gasse 1", "4051", "Basel", "1950-01-30", null, null, "Wohnadresse", false),
            Entry(4714, null, "Keller", "Sabine", "Frau", "Seeweg 3", "6003", "Luzern", "1975-09-01", null, "s.keller@example.ch", "Wohnadresse", true)
        };

        private readonly ServiceHost host;

        /// <summary>Starts answering at the given address, e.g. http://127.0.0.1:8088/BasisService.</summary>
        public BasisService(string address)
        {
            host = new ServiceHost(this);
            var binding = new BasicHttpBinding(BasicHttpSecurityMode.TransportCredentialOnly);
            binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
            var endpoint = host.AddServiceEndpoint(typeof(IBasisService), binding, address);
            host.Credentials.UserNameAuthentication.UserNamePasswordValidationMode = UserNamePasswordValidationMode.Custom;
            host.Credentials.UserNameAuthentication.CustomUserNamePasswordValidator = new AccountValidator();
            endpoint.Behaviors.Add(new CredentialsParameter { Credentials = host.Credentials });
            host.Open();
        }

        public void Dispose() => host.Close();

        public SubjektKontaktpersonListenEintrag[] FindSubjektKontaktperson(FindSubjektKontaktpersonRequest req)
        {
            return Entries.Where(e => Starts(e.Name, req.Name) && Starts(e.Vorname, req.Vorname) && Starts(e.StrasseHaus, req.StrasseHaus)
                                      && Starts(e.PLZ, req.PLZ) && Starts(e.Ort, req.Ortsname)
                                      && (req.ID_Subjekt == null || e.ID_Subjekt == req.ID_Subjekt)
                                      && (req.Geburtsdatum == null || e.Geburtsdatum == req.Geburtsdatum.Value.Date)
                                      && (req.AlleAdressarten != 0 || e.Aktiv)).ToArray();
        }

        private static bool Starts(string value, string criterion) =>
            string.IsNullOrEmpty(criterion) || (value ?? "").StartsWith(criterion, StringComparison.CurrentCultureIgnoreCase);

        private static SubjektKontaktpersonListenEintrag Entry(int id, string firma, string name, string vorname, string anrede, string strasse,
            string plz, string ort, string geburtsdatum, string telefon, string email, string adressart, bool aktiv) =>
            new SubjektKontaktpersonListenEintrag
            {
                ID_Subjekt = id, Firmenname = firma, Name = name, Vorname = vorname, Anrede = anrede, StrasseHaus = strasse, PLZ = plz, Ort = ort,
                Geburtsdatum = geburtsdatum == null ? (DateTime?)null : DateTime.Parse(geburtsdatum), Telefon = telefon, Email = email,
                Adressart = adressart, Aktiv = aktiv, AnzeigeName = $"{name} {vorname}, {ort}"
            };

        private class AccountValidator : UserNamePasswordValidator
        {
            public override void Validate(string userName, string password)
            {
                if (userName != UserName || password != Password)
                    throw new FaultException("Unknown user or wrong password.");
            }
        }

        /// <summary>
        /// Hands the host's credentials to the HTTP transport, which Mono's ServiceHost leaves out; without them
        /// it refuses every Basic login.
        /// </summary>
        private class CredentialsParameter : IEndpointBehavior
        {
            public ServiceCredentials Credentials { get; set; }

            public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection parameters)
            {
                if (!parameters.Contains(typeof(ServiceCredentials)))
                    parameters.Add(Credentials);
            }

            public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime runtime) { }

            public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher dispatcher) { }

            public void Validate(ServiceEndpoint endpoint) { }
        }
    }
}
