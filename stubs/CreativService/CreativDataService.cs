// Stand-in replacement for the OM Creativ data web service (creativDataWebService), the back end of
// AddressProvider.CreativAddressProvider: HelloWorld and GetData over SOAP 1.1 (BasicHttpBinding) with the client
// contract's actions and namespaces, checking user and password against its own account and answering GetData from its
// own small address table by the request's data type and filters.
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace CreativService
{
    [ServiceContract(Namespace = CreativDataService.Namespace)]
    public interface ICreativDataSoap
    {
        [OperationContract(Action = CreativDataService.Namespace + "GetData", ReplyAction = "*")]
        CreativDataResponse GetData(string user, string password, string dataType, CreativFilter[] filters);

        [OperationContract(Action = CreativDataService.Namespace + "HelloWorld", ReplyAction = "*")]
        string HelloWorld();
    }

    /// <summary>
    /// The service on a <see cref="ServiceHost"/> at the given address, e.g. http://127.0.0.1:8080/creativ.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class CreativDataService : ICreativDataSoap, IDisposable
    {
        public const string Namespace = "http://web.om-apps.com/creativDataWebService/";
        public const string UserName = "creativ";
        public const string Password = "Creativ-2016";
        public const string DataType = "sevAddresses";
        public const int LoginFailed = 1;
        public const int UnknownDataType = 2;

        /// <summary>The columns in their order, and the column each filter type (3 to 9: last name ... customer number) searches.</summary>
        private static readonly string[] Columns = { "CustomerNo", "Firm", "LastName", "FirstName", "Street", "Zip", "City", "Country", "Phone", "Email" };
        private static readonly int[] FilterColumns = { -1, -1, -1, 2, 3, 4, 5, 6, 7, 0 };

        private static readonly string[][] Rows =
        {
            new[] { "10001", null, "Muster", "Hans", "Musterweg 1", "3000", "Bern", "CH", "031 344 44 44", "hans.muster@example.ch" },
            new[] { "10002", "Muster Treuhand AG", null, null, "Marktgasse 5", "3011", "Bern", "CH", "031 311 22 33", "info@muster-treuhand.example" },
            new[] { "10003", "Keller Informatik AG", "Keller", "Anna", "Seestrasse 20", "6300", "Zug", "CH", "041 711 11 11", "anna.keller@example.ch" },
            new[] { "10004", null, "Bernasconi", "Lara", "Bahnhofstrasse 12", "8001", "Zürich", "CH", null, "lara.bernasconi@example.ch" },
            new[] { "10005", "Weber Bau GmbH", null, null, "Industriestrasse 20", "78462", "Konstanz", "DE", "07531 55 55 55", null }
        };

        private readonly ServiceHost host;

        public CreativDataService(string address)
        {
            host = new ServiceHost(this, new Uri(address));
            host.AddServiceEndpoint(typeof(ICreativDataSoap), new BasicHttpBinding(), "");
            host.Open();
        }

        public void Dispose() => host.Close();

        public string HelloWorld() => "Hello World";

        /// <summary>
        /// The rows that match every filter: full text (1) any column containing the value, firm or family (2) the firm or
        /// the last name starting with it, the others their column starting with it (case-insensitive). A data type ending
        /// in * names every table whose name starts with the rest.
        /// </summary>
        public CreativDataResponse GetData(string user, string password, string dataType, CreativFilter[] filters)
        {
            if (user != UserName || password != Password)
                return new CreativDataResponse { State = new CreativState { Code = LoginFailed, Text = "Login failed: unknown user or wrong password." } };
            if (dataType == null || !(dataType.EndsWith("*") ? DataType.StartsWith(dataType.TrimEnd('*')) : DataType == dataType))
                return new CreativDataResponse { State = new CreativState { Code = UnknownDataType, Text = $"Unknown data type '{dataType}'." } };

            var rows = Rows.Where(row => (filters ?? new CreativFilter[0]).All(f => Matches(row, f)));
            return new CreativDataResponse
            {
                State = new CreativState { Code = 0, Text = "OK" },
                Table = new CreativTable
                {
                    Name = DataType,
                    Columns = Columns.Select(c => new CreativColumn { Name = c }).ToArray(),
                    Rows = rows.Select(r => new CreativRow { Cells = r.Select(v => new CreativCell { Value = v }).ToArray() }).ToArray()
                }
            };
        }

        private static bool Matches(string[] row, CreativFilter filter)
        {
            bool StartsWith(int column) => row[column]?.StartsWith(filter.Value, StringComparison.OrdinalIgnoreCase) == true;
            switch (filter.Type)
            {
                case 1:
                    return row.Any(v => v?.IndexOf(filter.Value, StringComparison.OrdinalIgnoreCase) >= 0);
                case 2:
                    return StartsWith(1) || StartsWith(2);
                default:
                    if (filter.Type < 1 || filter.Type >= FilterColumns.Length)
                        throw new FaultException($"Unknown filter type {filter.Type}.");
                    return StartsWith(FilterColumns[filter.Type]);
            }
        }
    }

    [DataContract(Namespace = Types)]
    public class CreativDataResponse
    {
        internal const string Types = "http://service.example/creativDataWebService/";

        [DataMember(EmitDefaultValue = false)] public CreativState State { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 1)] public CreativTable Table { get; set; }
    }

    [DataContract(Namespace = CreativDataResponse.Types)]
    public class CreativState
    {
        [DataMember(IsRequired = true)] public int Code { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 1)] public string Text { get; set; }
    }

    [DataContract(Namespace = CreativDataResponse.Types)]
    public class CreativFilter
    {
        [DataMember(IsRequired = true)] public int Type { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 1)] public string Value { get; set; }
    }

    [DataContract(Namespace = CreativDataResponse.Types)]
    public class CreativTable
    {
        [DataMember(EmitDefaultValue = false)] public string Name { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 1)] public CreativColumn[] Columns { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 2)] public CreativRow[] Rows { get; set; }
    }

    [DataContract(Namespace = CreativDataResponse.Types)]
    public class CreativColumn
    {
        [DataMember(EmitDefaultValue = false)] public string Name { get; set; }
    }

    [DataContract(Namespace = CreativDataResponse.Types)]
    public class CreativRow
    {
        [DataMember(EmitDefaultValue = false)] public CreativCell[] Cells { get; set; }
    }

    [DataContract(Namespace = CreativDataResponse.Types)]
    public class CreativCell
    {
        [DataMember(EmitDefaultValue = false)] public string Value { get; set; }
    }
}
