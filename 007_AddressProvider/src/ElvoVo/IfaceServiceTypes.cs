namespace ElvoVo
{
    using System.Runtime.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "ObritraDataTable", Namespace = "http://schemas.datacontract.org/2004/07/ElvoVo")]
    public partial class ObritraDataTable
    {
        [DataMember]
        public PropertyDefinition[] Properties { get; set; }

        [DataMember]
        public PropertyData[][] Rows { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "PropertyDefinition", Namespace = "http://schemas.datacontract.org/2004/07/ElvoVo")]
    public partial class PropertyDefinition
    {
        [DataMember]
        public AccessType AccessType { get; set; }

        [DataMember]
        public PropertyDataType DataType { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int Position { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "PropertyData", Namespace = "http://schemas.datacontract.org/2004/07/ElvoVo")]
    public partial class PropertyData
    {
        [DataMember]
        public PropertyOperator Operator { get; set; }

        [DataMember]
        public string Value { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "PagingInfo", Namespace = "http://schemas.datacontract.org/2004/07/ElvoVo")]
    public partial class PagingInfo
    {
        [DataMember]
        public int ItemsPerPage { get; set; }

        [DataMember]
        public int PageNumber { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "MethodDefinition", Namespace = "http://schemas.datacontract.org/2004/07/ElvoVo")]
    public partial class MethodDefinition
    {
        [DataMember]
        public string Name { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "InterfaceDefinition", Namespace = "http://schemas.datacontract.org/2004/07/ElvoVo")]
    public partial class InterfaceDefinition
    {
        [DataMember]
        public MethodDefinition[] Methods { get; set; }

        [DataMember]
        public PropertyDefinition[] Properties { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "ResultState", Namespace = "http://schemas.datacontract.org/2004/07/ElvoVo")]
    public partial class ResultState
    {
        [DataMember]
        public string ErrorDescription { get; set; }

        [DataMember]
        public StateType State { get; set; }
    }
}

namespace Obritra.eGov.Iface.Contracts
{
    using System.Runtime.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "RequestBase", Namespace = "http://schemas.datacontract.org/2004/07/Obritra.eGov.Iface.Contracts")]
    public partial class RequestBase
    {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "ResponseBase", Namespace = "http://schemas.datacontract.org/2004/07/Obritra.eGov.Iface.Contracts")]
    public partial class ResponseBase
    {
        [DataMember]
        public ElvoVo.ResultState State { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "InterfaceDefinitionRequest", Namespace = "http://schemas.datacontract.org/2004/07/Obritra.eGov.Iface.Contracts")]
    public partial class InterfaceDefinitionRequest : RequestBase
    {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "InterfaceDefinitionResponse", Namespace = "http://schemas.datacontract.org/2004/07/Obritra.eGov.Iface.Contracts")]
    public partial class InterfaceDefinitionResponse : ResponseBase
    {
        [DataMember]
        public ElvoVo.InterfaceDefinition InterfaceDefinition { get; set; }
    }
}

namespace Obritra.eGov.Village.Infrastructure.ApplicationFramework.ServiceModel.ErrorHandling
{
    using System.Runtime.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "ObritraFaultException", Namespace = "http://schemas.datacontract.org/2004/07/Obritra.eGov.Village.Infrastructure.ApplicationFramework.ServiceModel.ErrorHandling")]
    public partial class ObritraFaultException
    {
    }
}
