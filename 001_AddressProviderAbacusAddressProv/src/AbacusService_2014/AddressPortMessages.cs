namespace AddressProvider.AbacusAddressProvider.AbacusService_2014
{
    using System.CodeDom.Compiler;
    using System.ServiceModel;
    using System.Xml.Serialization;

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(IsWrapped = false)]
    public class loginRequest
    {
        [MessageBodyMember(Namespace = AbaConnectNamespace.Core, Order = 0)]
        [XmlElement(Namespace = AbaConnectNamespace.Core)]
        public LoginType Login;
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(IsWrapped = false)]
    public class loginResponse
    {
        [MessageBodyMember(Name = "LoginResponse", Namespace = AbaConnectNamespace.Core, Order = 0)]
        [XmlElement(Namespace = AbaConnectNamespace.Core)]
        public LoginLogoutResponseType LoginResponse1;
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(IsWrapped = false)]
    public class logoutRequest
    {
        [MessageBodyMember(Namespace = AbaConnectNamespace.Core, Order = 0)]
        [XmlElement(Namespace = AbaConnectNamespace.Core)]
        public LoginType Logout;
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(IsWrapped = false)]
    public class logoutResponse
    {
        [MessageBodyMember(Name = "LogoutResponse", Namespace = AbaConnectNamespace.Core, Order = 0)]
        [XmlElement(Namespace = AbaConnectNamespace.Core)]
        public LoginLogoutResponseType LogoutResponse1;
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(IsWrapped = false)]
    public class pingRequest
    {
        [MessageBodyMember(Name = "PingRequest", Namespace = AbaConnectNamespace.Core, Order = 0)]
        [XmlElement(Namespace = AbaConnectNamespace.Core)]
        public PingType PingRequest1;
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(IsWrapped = false)]
    public class pingResponse
    {
        [MessageBodyMember(Name = "PingResponse", Namespace = AbaConnectNamespace.Core, Order = 0)]
        [XmlElement(Namespace = AbaConnectNamespace.Core)]
        public PingType PingResponse1;
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(IsWrapped = false)]
    public class isFinishedRequest
    {
        [MessageBodyMember(Name = "IsFinishedRequest", Namespace = AbaConnectNamespace.Core, Order = 0)]
        [XmlElement(Namespace = AbaConnectNamespace.Core)]
        public RequestFinishedType IsFinishedRequest1;
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(IsWrapped = false)]
    public class isFinishedResponse
    {
        [MessageBodyMember(Name = "IsFinishedResponse", Namespace = AbaConnectNamespace.Core, Order = 0)]
        [XmlElement(Namespace = AbaConnectNamespace.Core)]
        public ResponseType IsFinishedResponse1;
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(IsWrapped = false)]
    public class interoperabilityTestRequest
    {
        [MessageBodyMember(Namespace = AbaConnectNamespace.Core, Order = 0)]
        [XmlElement(Namespace = AbaConnectNamespace.Core)]
        public CheckInteroperabilityType CheckInteroperability;
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(IsWrapped = false)]
    public class interoperabilityTestResponse
    {
        [MessageBodyMember(Namespace = AbaConnectNamespace.Core, Order = 0)]
        [XmlElement(Namespace = AbaConnectNamespace.Core)]
        public CheckInteroperabilityResponseType CheckInteroperabilityResponse;
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(IsWrapped = false)]
    public class isAliveRequest
    {
        [MessageBodyMember(Namespace = AbaConnectNamespace.Core, Order = 0)]
        [XmlElement(Namespace = AbaConnectNamespace.Core)]
        public IsSessionAliveType IsSessionAlive;
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(IsWrapped = false)]
    public class isAliveResponse
    {
        [MessageBodyMember(Namespace = AbaConnectNamespace.Core, Order = 0)]
        [XmlElement(Namespace = AbaConnectNamespace.Core)]
        public IsSessionAliveResponseType IsSessionAliveResponse;
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(IsWrapped = false)]
    public class deleteRequest
    {
        [MessageBodyMember(Name = "DeleteRequest", Namespace = AbaConnectNamespace.Address, Order = 0)]
        [XmlElement(Namespace = AbaConnectNamespace.Address)]
        public RequestType DeleteRequest1;
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(IsWrapped = false)]
    public class deleteResponse
    {
        [MessageBodyMember(Name = "DeleteResponse", Namespace = AbaConnectNamespace.Address, Order = 0)]
        [XmlElement(Namespace = AbaConnectNamespace.Address)]
        public ResponseType DeleteResponse1;
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(IsWrapped = false)]
    public class insertRequest
    {
        [MessageBodyMember(Name = "InsertRequest", Namespace = AbaConnectNamespace.Address, Order = 0)]
        [XmlElement(Namespace = AbaConnectNamespace.Address)]
        public RequestType InsertRequest1;
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(IsWrapped = false)]
    public class insertResponse
    {
        [MessageBodyMember(Name = "InsertResponse", Namespace = AbaConnectNamespace.Address, Order = 0)]
        [XmlElement(Namespace = AbaConnectNamespace.Address)]
        public ResponseType InsertResponse1;
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(IsWrapped = false)]
    public class updateRequest
    {
        [MessageBodyMember(Name = "UpdateRequest", Namespace = AbaConnectNamespace.Address, Order = 0)]
        [XmlElement(Namespace = AbaConnectNamespace.Address)]
        public RequestType UpdateRequest1;
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(IsWrapped = false)]
    public class updateResponse
    {
        [MessageBodyMember(Name = "UpdateResponse", Namespace = AbaConnectNamespace.Address, Order = 0)]
        [XmlElement(Namespace = AbaConnectNamespace.Address)]
        public ResponseType UpdateResponse1;
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(IsWrapped = false)]
    public class saveRequest
    {
        [MessageBodyMember(Name = "SaveRequest", Namespace = AbaConnectNamespace.Address, Order = 0)]
        [XmlElement(Namespace = AbaConnectNamespace.Address)]
        public RequestType SaveRequest1;
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(IsWrapped = false)]
    public class saveResponse
    {
        [MessageBodyMember(Name = "SaveResponse", Namespace = AbaConnectNamespace.Address, Order = 0)]
        [XmlElement(Namespace = AbaConnectNamespace.Address)]
        public ResponseType SaveResponse1;
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(IsWrapped = false)]
    public class defaultValuesRequest
    {
        [MessageBodyMember(Name = "DefaultValuesRequest", Namespace = AbaConnectNamespace.Address, Order = 0)]
        [XmlElement(Namespace = AbaConnectNamespace.Address)]
        public RequestType DefaultValuesRequest1;
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(IsWrapped = false)]
    public class defaultValuesResponse
    {
        [MessageBodyMember(Name = "DefaultValuesResponse", Namespace = AbaConnectNamespace.Address, Order = 0)]
        [XmlElement(Namespace = AbaConnectNamespace.Address)]
        public ResponseType DefaultValuesResponse1;
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(IsWrapped = false)]
    public class findRequest
    {
        [MessageBodyMember(Name = "FindRequest", Namespace = AbaConnectNamespace.Address, Order = 0)]
        [XmlElement(Namespace = AbaConnectNamespace.Address)]
        public RequestType FindRequest1;
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(IsWrapped = false)]
    public class findResponse
    {
        [MessageBodyMember(Name = "FindResponse", Namespace = AbaConnectNamespace.Address, Order = 0)]
        [XmlElement(Namespace = AbaConnectNamespace.Address)]
        public ResponseType FindResponse1;
    }
}
