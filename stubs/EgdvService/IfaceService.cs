// Stand-in replacement for the EGDV person register service of Obritra eGov Village (IIfaceService), the back end of
// AddressProvider.EGDVAddressProvider: IsAlive, GetInterfaceDefinition and ExecuteMethod ("Selektiere") over SOAP 1.1
// (BasicHttpBinding) with the client contract's actions and namespaces. The municipality comes in the GemeindeId header
// and is checked against its own; the persons are selected from its own small register by the request's criteria.
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace EgdvService
{
    [ServiceContract(Namespace = "http://tempuri.org/")]
    public interface IIfaceService
    {
        [OperationContract]
        ExecuteMethodResponse ExecuteMethod(ExecuteMethodRequest executeRequest, string interfaceName);

        [OperationContract]
        InterfaceDefinitionResponse GetInterfaceDefinition(InterfaceDefinitionRequest interfaceDefinitionRequest, string interfaceName);

        [OperationContract]
        string IsAlive();
    }

    /// <summary>
    /// The service on a <see cref="ServiceHost"/> at the given address, e.g. http://127.0.0.1:8080/GeverService.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class IfaceService : IIfaceService, IDisposable
    {
        public const string Tenant = "GEM04711";
        public const string MethodName = "Selektiere";

        /// <summary>The register's columns by position: the first five are search criteria, the address is only read.</summary>
        private static readonly PropertyDefinition[] Properties =
        {
            new PropertyDefinition { Name = "Personennummer", Position = 0, AccessType = AccessType.ReadWrite, DataType = PropertyDataType.Number, Description = "Personennummer der Einwohnerkontrolle" },
            new PropertyDefinition { Name = "Versichertennummer", Position = 1, AccessType = AccessType.ReadWrite, DataType = PropertyDataType.String, Description = "AHV-Nummer" },
            new PropertyDefinition { Name = "AmtlicherName", Position = 2, AccessType = AccessType.ReadWrite, DataType = PropertyDataType.String, Description = "Amtlicher Name" },
            new PropertyDefinition { Name = "Rufname", Position = 3, AccessType = AccessType.ReadWrite, DataType = PropertyDataType.String, Description = "Rufname" },
            new PropertyDefinition { Name = "Geburtsdatum", Position = 4, AccessType = AccessType.ReadWrite, DataType = PropertyDataType.Date, Description = "Geburtsdatum (TT.MM.JJJJ)" },
            new PropertyDefinition { Name = "Strasse", Position = 5, AccessType = AccessType.Read, DataType = PropertyDataType.String },
            new PropertyDefinition { Name = "Postleitzahl", Position = 6, AccessType = AccessType.Read, DataType = PropertyDataType.String },
            new PropertyDefinition { Name = "Ort", Position = 7, AccessType = AccessType.Read, DataType = PropertyDataType.String }
        };

        private static readonly string[][] Persons =
        {
            new[] { "1001", "756.1234.5678.97", "Meier", "Anna", "12.04.1980", "Dorfstrasse 5", "5430", "Wettingen" },
            new[] { "1002", "756.2345.6789.01", "Meier", "Peter", "03.11.1975", "Dorfstrasse 5", "5430", "Wettingen" },
            new[] { "1003", "756.3456.7890.12", "Meier", "Rolf", "21.06.1948", "Landstrasse 80", "5430", "Wettingen" },
            new[] { "1004", "756.4567.8901.23", "Meierhans", "Urs", "15.09.1962", "Kirchweg 2", "5432", "Neuenhof" },
            new[] { "1005", "756.5678.9012.34", "Müller", "Heidi", "30.01.1990", "Zentralstrasse 14", "5430", "Wettingen" }
        };

        private readonly ServiceHost host;

        public IfaceService(string address)
        {
            host = new ServiceHost(this, new Uri(address));
            host.AddServiceEndpoint(typeof(IIfaceService), new BasicHttpBinding(), "");
            host.Open();
        }

        public void Dispose() => host.Close();

        public string IsAlive() => "Alive";

        public InterfaceDefinitionResponse GetInterfaceDefinition(InterfaceDefinitionRequest interfaceDefinitionRequest, string interfaceName)
        {
            return new InterfaceDefinitionResponse
            {
                State = CheckTenant(),
                InterfaceDefinition = new InterfaceDefinition { Methods = new[] { new MethodDefinition { Name = MethodName } }, Properties = Properties }
            };
        }

        /// <summary>
        /// The persons matching every criterion (the request's properties with the values of its first row), one page of them.
        /// </summary>
        public ExecuteMethodResponse ExecuteMethod(ExecuteMethodRequest executeRequest, string interfaceName)
        {
            var state = CheckTenant();
            if (state.State == StateType.Success && executeRequest.Method?.Name != MethodName)
                state = new ResultState { State = StateType.MethodNotExists, ErrorDescription = $"Methode '{executeRequest.Method?.Name}' existiert nicht." };
            var names = executeRequest.Data?.Properties ?? new PropertyDefinition[0];
            var unknown = names.FirstOrDefault(p => Properties.All(d => d.Name != p.Name));
            if (state.State == StateType.Success && unknown != null)
                state = new ResultState { State = StateType.PropertieNotExists, ErrorDescription = $"Eigenschaft '{unknown.Name}' existiert nicht." };
            if (state.State != StateType.Success)
                return new ExecuteMethodResponse { State = state };

            var criteria = names.Select((p, i) => (Column: Properties.Single(d => d.Name == p.Name), Data: executeRequest.Data.Rows[0][i])).ToList();
            var found = Persons.Where(row => criteria.All(c => Matches(c.Column, row[c.Column.Position], c.Data))).ToList();
            var paging = executeRequest.Paging ?? new PagingInfo { ItemsPerPage = found.Count, PageNumber = 1 };
            return new ExecuteMethodResponse
            {
                State = state,
                TotalRecordCount = found.Count,
                Data = new ObritraDataTable
                {
                    Properties = Properties,
                    Rows = found.Skip((paging.PageNumber - 1) * paging.ItemsPerPage).Take(paging.ItemsPerPage)
                        .Select(row => row.Select(v => new PropertyData { Operator = PropertyOperator.Equal, Value = v }).ToArray()).ToArray()
                }
            };
        }

        private static ResultState CheckTenant()
        {
            var headers = OperationContext.Current.IncomingMessageHeaders;
            var index = headers.FindHeader("GemeindeId", "http://village.egov.obritra.ch/");
            var tenant = index < 0 ? null : headers.GetHeader<string>(index);
            return tenant == Tenant
                ? new ResultState { State = StateType.Success }
                : new ResultState { State = StateType.ConnectionFailed, ErrorDescription = $"Unbekannte Gemeinde '{tenant}'." };
        }

        /// <summary>Text case-insensitive (Like: begins with); numbers and dates (dd.MM.yyyy) compared as such.</summary>
        private static bool Matches(PropertyDefinition column, string value, PropertyData criterion)
        {
            var text = criterion.Value ?? "";
            int Compare() => column.DataType == PropertyDataType.Number ? decimal.Parse(value, CultureInfo.InvariantCulture).CompareTo(decimal.Parse(text, CultureInfo.InvariantCulture))
                : column.DataType == PropertyDataType.Date ? DateTime.ParseExact(value, "dd.MM.yyyy", CultureInfo.InvariantCulture).CompareTo(DateTime.ParseExact(text, "dd.MM.yyyy", CultureInfo.InvariantCulture))
                : string.Compare(value, text, StringComparison.OrdinalIgnoreCase);
            switch (criterion.Operator)
            {
                case PropertyOperator.Like:
                case PropertyOperator.BeginsWith: return value.StartsWith(text, StringComparison.OrdinalIgnoreCase);
                case PropertyOperator.Contains: return value.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
                case PropertyOperator.Equal: return Compare() == 0;
                case PropertyOperator.LessThan: return Compare() < 0;
                case PropertyOperator.GreaterThan: return Compare() > 0;
                default: throw new FaultException($"Operator {criterion.Operator} is not supported.");
            }
        }
    }

    public static class Namespaces
    {
        public const string ElvoVo = "http://schemas.datacontract.org/2004/07/ElvoVo";
        public const string Contracts = "http://schemas.datacontract.org/2004/07/Obritra.eGov.Iface.Contracts";
    }

    [DataContract(Namespace = Namespaces.ElvoVo)] public enum AccessType { [EnumMember] AllAccess, [EnumMember] Read, [EnumMember] ReadWrite }
    [DataContract(Namespace = Namespaces.ElvoVo)] public enum PropertyDataType { [EnumMember] String, [EnumMember] Number, [EnumMember] Date }
    [DataContract(Namespace = Namespaces.ElvoVo)] public enum StateType { [EnumMember] Success, [EnumMember] PropertieNotExists, [EnumMember] MethodNotExists, [EnumMember] ConnectionFailed }
    [DataContract(Namespace = Namespaces.ElvoVo)]
    public enum PropertyOperator
    {
        [EnumMember] Equal, [EnumMember] NotEqual, [EnumMember] LessThan, [EnumMember] GreaterThan, [EnumMember] LessEqual,
        [EnumMember] GreaterEqual, [EnumMember] Like, [EnumMember] BeginsWith, [EnumMember] EndsWith, [EnumMember] Contains
    }

    [DataContract(Namespace = Namespaces.ElvoVo)]
    public class PropertyDefinition
    {
        [DataMember] public AccessType AccessType { get; set; }
        [DataMember] public PropertyDataType DataType { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public int Position { get; set; }
    }

    [DataContract(Namespace = Namespaces.ElvoVo)]
    public class PropertyData
    {
        [DataMember] public PropertyOperator Operator { get; set; }
        [DataMember] public string Value { get; set; }
    }

    [DataContract(Namespace = Namespaces.ElvoVo)]
    public class ObritraDataTable
    {
        [DataMember] public PropertyDefinition[] Properties { get; set; }
        [DataMember] public PropertyData[][] Rows { get; set; }
    }

    [DataContract(Namespace = Namespaces.ElvoVo)]
    public class PagingInfo
    {
        [DataMember] public int ItemsPerPage { get; set; }
        [DataMember] public int PageNumber { get; set; }
    }

    [DataContract(Namespace = Namespaces.ElvoVo)]
    public class MethodDefinition
    {
        [DataMember] public string Name { get; set; }
    }

    [DataContract(Namespace = Namespaces.ElvoVo)]
    public class InterfaceDefinition
    {
        [DataMember] public MethodDefinition[] Methods { get; set; }
        [DataMember] public PropertyDefinition[] Properties { get; set; }
    }

    [DataContract(Namespace = Namespaces.ElvoVo)]
    public class ResultState
    {
        [DataMember] public string ErrorDescription { get; set; }
        [DataMember] public StateType State { get; set; }
    }

    [DataContract(Namespace = Namespaces.Contracts)] public class RequestBase { }
    [DataContract(Namespace = Namespaces.Contracts)] public class InterfaceDefinitionRequest : RequestBase { }

    [DataContract(Namespace = Namespaces.Contracts)]
    public class ExecuteMethodRequest : RequestBase
    {
        [DataMember] public ObritraDataTable Data { get; set; }
        [DataMember] public MethodDefinition Method { get; set; }
        [DataMember] public PagingInfo Paging { get; set; }
    }

    [DataContract(Namespace = Namespaces.Contracts)]
    public class ResponseBase
    {
        [DataMember] public ResultState State { get; set; }
    }

    [DataContract(Namespace = Namespaces.Contracts)]
    public class InterfaceDefinitionResponse : ResponseBase
    {
        [DataMember] public InterfaceDefinition InterfaceDefinition { get; set; }
    }

    [DataContract(Namespace = Namespaces.Contracts)]
    public class ExecuteMethodResponse : ResponseBase
    {
        [DataMember] public ObritraDataTable Data { get; set; }
        [DataMember] public long TotalRecordCount { get; set; }
    }
}
