using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.ServiceModel;
using Obritra.eGov.Iface.Contracts;

[GeneratedCode("System.ServiceModel", "4.0.0.0")]
[ServiceContract(ConfigurationName = "IIfaceService")]
public interface IIfaceService
{
    [OperationContract(Action = "http://tempuri.org/IIfaceService/ExecuteMethod", ReplyAction = "http://tempuri.org/IIfaceService/ExecuteMethodResponse")]
    [FaultContract(typeof(Obritra.eGov.Village.Infrastructure.ApplicationFramework.ServiceModel.ErrorHandling.ObritraFaultException), Action = "http://tempuri.org/IIfaceService/ExecuteMethodObritraFaultExceptionFault", Name = "ObritraFaultException", Namespace = "http://schemas.datacontract.org/2004/07/Obritra.eGov.Village.Infrastructure.ApplicationFramework.ServiceModel.ErrorHandling")]
    ExecuteMethodResponse ExecuteMethod(ExecuteMethodRequest executeRequest, string interfaceName);

    [OperationContract(Action = "http://tempuri.org/IIfaceService/GetInterfaceDefinition", ReplyAction = "http://tempuri.org/IIfaceService/GetInterfaceDefinitionResponse")]
    [FaultContract(typeof(Obritra.eGov.Village.Infrastructure.ApplicationFramework.ServiceModel.ErrorHandling.ObritraFaultException), Action = "http://tempuri.org/IIfaceService/GetInterfaceDefinitionObritraFaultExceptionFault", Name = "ObritraFaultException", Namespace = "http://schemas.datacontract.org/2004/07/Obritra.eGov.Village.Infrastructure.ApplicationFramework.ServiceModel.ErrorHandling")]
    InterfaceDefinitionResponse GetInterfaceDefinition(InterfaceDefinitionRequest interfaceDefinitionRequest, string interfaceName);

    [OperationContract(Action = "http://tempuri.org/IIfaceService/IsAlive", ReplyAction = "http://tempuri.org/IIfaceService/IsAliveResponse")]
    [FaultContract(typeof(Obritra.eGov.Village.Infrastructure.ApplicationFramework.ServiceModel.ErrorHandling.ObritraFaultException), Action = "http://tempuri.org/IIfaceService/IsAliveObritraFaultExceptionFault", Name = "ObritraFaultException", Namespace = "http://schemas.datacontract.org/2004/07/Obritra.eGov.Village.Infrastructure.ApplicationFramework.ServiceModel.ErrorHandling")]
    string IsAlive();
}

namespace ElvoVo
{
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "AccessType", Namespace = "http://schemas.datacontract.org/2004/07/ElvoVo")]
    public enum AccessType : int
    {
        [EnumMember]
        AllAccess = 0,
        [EnumMember]
        Read = 1,
        [EnumMember]
        ReadWrite = 2
    }

    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "PropertyOperator", Namespace = "http://schemas.datacontract.org/2004/07/ElvoVo")]
    public enum PropertyOperator
    {
        [EnumMember]
        Equal = 0,
        [EnumMember]
        NotEqual = 1,
        [EnumMember]
        LessThan = 2,
        [EnumMember]
        GreaterThan = 3,
        [EnumMember]
        LessEqual = 4,
        [EnumMember]
        GreaterEqual = 5,
        [EnumMember]
        Like = 6,
        [EnumMember]
        BeginsWith = 7,
        [EnumMember]
        EndsWith = 8,
        [EnumMember]
        Contains = 9
    }

    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "PropertyDataType", Namespace = "http://schemas.datacontract.org/2004/07/ElvoVo")]
    public enum PropertyDataType
    {
        [EnumMember]
        String = 0,
        [EnumMember]
        Number = 1,
        [EnumMember]
        Date = 2,
        [EnumMember]
        TimeStamp = 3
    }

    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "StateType", Namespace = "http://schemas.datacontract.org/2004/07/ElvoVo")]
    public enum StateType
    {
        [EnumMember]
        Success = 0,
        [EnumMember]
        UnhandledException = 1,
        [EnumMember]
        PropertieNotExists = 2,
        [EnumMember]
        MethodNotExists = 3,
        [EnumMember]
        InterfaceNotExists = 4,
        [EnumMember]
        ConnectionFailed = 5,
        [EnumMember]
        ApplicationException = 6,
        [EnumMember]
        BusinessError = 7
    }
}
