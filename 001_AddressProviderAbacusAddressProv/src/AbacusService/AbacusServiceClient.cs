namespace AddressProvider.AbacusAddressProvider.AbacusService {
    
    public enum AddressType {
        
        Person = 1,
        
        Company = 2,
    }
}

namespace AddressProvider.AbacusAddressProvider.AbacusService_2014 {
    using System.Diagnostics;

    [DebuggerStepThrough]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class AddressPortClient : System.ServiceModel.ClientBase<AddressPort>, AddressPort {
        
        public AddressPortClient() {
        }
        
        public AddressPortClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public AddressPortClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public AddressPortClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public AddressPortClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        loginResponse AddressPort.login(loginRequest request) {
            return base.Channel.login(request);
        }
        
        public LoginLogoutResponseType login(LoginType Login1) {
            loginRequest inValue = new loginRequest();
            inValue.Login = Login1;
            loginResponse retVal = ((AddressPort)(this)).login(inValue);
            return retVal.LoginResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        logoutResponse AddressPort.logout(logoutRequest request) {
            return base.Channel.logout(request);
        }
        
        public LoginLogoutResponseType logout(LoginType Logout1) {
            logoutRequest inValue = new logoutRequest();
            inValue.Logout = Logout1;
            logoutResponse retVal = ((AddressPort)(this)).logout(inValue);
            return retVal.LogoutResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        pingResponse AddressPort.ping(pingRequest request) {
            return base.Channel.ping(request);
        }
        
        public PingType ping(PingType PingRequest1) {
            pingRequest inValue = new pingRequest();
            inValue.PingRequest1 = PingRequest1;
            pingResponse retVal = ((AddressPort)(this)).ping(inValue);
            return retVal.PingResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        isFinishedResponse AddressPort.isFinished(isFinishedRequest request) {
            return base.Channel.isFinished(request);
        }
        
        public ResponseType isFinished(RequestFinishedType IsFinishedRequest1) {
            isFinishedRequest inValue = new isFinishedRequest();
            inValue.IsFinishedRequest1 = IsFinishedRequest1;
            isFinishedResponse retVal = ((AddressPort)(this)).isFinished(inValue);
            return retVal.IsFinishedResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        interoperabilityTestResponse AddressPort.interoperabilityTest(interoperabilityTestRequest request) {
            return base.Channel.interoperabilityTest(request);
        }
        
        public CheckInteroperabilityResponseType interoperabilityTest(CheckInteroperabilityType CheckInteroperability) {
            interoperabilityTestRequest inValue = new interoperabilityTestRequest();
            inValue.CheckInteroperability = CheckInteroperability;
            interoperabilityTestResponse retVal = ((AddressPort)(this)).interoperabilityTest(inValue);
            return retVal.CheckInteroperabilityResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        isAliveResponse AddressPort.isAlive(isAliveRequest request) {
            return base.Channel.isAlive(request);
        }
        
        public IsSessionAliveResponseType isAlive(IsSessionAliveType IsSessionAlive) {
            isAliveRequest inValue = new isAliveRequest();
            inValue.IsSessionAlive = IsSessionAlive;
            isAliveResponse retVal = ((AddressPort)(this)).isAlive(inValue);
            return retVal.IsSessionAliveResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        deleteResponse AddressPort.delete(deleteRequest request) {
            return base.Channel.delete(request);
        }
        
        public ResponseType delete(RequestType DeleteRequest1) {
            deleteRequest inValue = new deleteRequest();
            inValue.DeleteRequest1 = DeleteRequest1;
            deleteResponse retVal = ((AddressPort)(this)).delete(inValue);
            return retVal.DeleteResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        insertResponse AddressPort.insert(insertRequest request) {
            return base.Channel.insert(request);
        }
        
        public ResponseType insert(RequestType InsertRequest1) {
            insertRequest inValue = new insertRequest();
            inValue.InsertRequest1 = InsertRequest1;
            insertResponse retVal = ((AddressPort)(this)).insert(inValue);
            return retVal.InsertResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        updateResponse AddressPort.update(updateRequest request) {
            return base.Channel.update(request);
        }
        
        public ResponseType update(RequestType UpdateRequest1) {
            updateRequest inValue = new updateRequest();
            inValue.UpdateRequest1 = UpdateRequest1;
            updateResponse retVal = ((AddressPort)(this)).update(inValue);
            return retVal.UpdateResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        saveResponse AddressPort.save(saveRequest request) {
            return base.Channel.save(request);
        }
        
        public ResponseType save(RequestType SaveRequest1) {
            saveRequest inValue = new saveRequest();
            inValue.SaveRequest1 = SaveRequest1;
            saveResponse retVal = ((AddressPort)(this)).save(inValue);
            return retVal.SaveResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        defaultValuesResponse AddressPort.defaultValues(defaultValuesRequest request) {
            return base.Channel.defaultValues(request);
        }
        
        public ResponseType defaultValues(RequestType DefaultValuesRequest1) {
            defaultValuesRequest inValue = new defaultValuesRequest();
            inValue.DefaultValuesRequest1 = DefaultValuesRequest1;
            defaultValuesResponse retVal = ((AddressPort)(this)).defaultValues(inValue);
            return retVal.DefaultValuesResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        findResponse AddressPort.find(findRequest request) {
            return base.Channel.find(request);
        }
        
        public ResponseType find(RequestType FindRequest1) {
            findRequest inValue = new findRequest();
            inValue.FindRequest1 = FindRequest1;
            findResponse retVal = ((AddressPort)(this)).find(inValue);
            return retVal.FindResponse1;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.abacus.ch/abaconnect/2007.10/core/AbaConnectTypes")]
    public enum OperationType {
        
        FIRST,
        
        PRIOR,
        
        NEXT,
        
        LAST,
        
        EQUAL,
        
        GREATER,
        
        LESS,
        
        GREATER_EQUAL,
        
        LESS_EQUAL,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.0.30319.33440")]
    [System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.abacus.ch/abaconnect/2007.10/core/AbaConnectTypes")]
public enum LevelType {
        
        Information,
        
        Warning,
        
        Error,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.abacus.ch/abaconnect/adre/Address", ConfigurationName="AddressProvider.AbacusAddressProvider.AbacusService_2014.AddressPort")]
    public interface AddressPort {
        
        // CODEGEN: Generating message contract since the operation login is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="login", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(AbaConnectFaultType), Action="login", Name="AbaConnectFault", Namespace="http://www.abacus.ch/abaconnect/2007.10/core/AbaConnectTypes")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        loginResponse login(loginRequest request);
        
        // CODEGEN: Generating message contract since the operation logout is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="logout", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(AbaConnectFaultType), Action="logout", Name="AbaConnectFault", Namespace="http://www.abacus.ch/abaconnect/2007.10/core/AbaConnectTypes")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        logoutResponse logout(logoutRequest request);
        
        // CODEGEN: Generating message contract since the operation ping is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="ping", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(AbaConnectFaultType), Action="ping", Name="AbaConnectFault", Namespace="http://www.abacus.ch/abaconnect/2007.10/core/AbaConnectTypes")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        pingResponse ping(pingRequest request);
        
        // CODEGEN: Generating message contract since the operation isFinished is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="isFinished", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(AbaConnectFaultType), Action="isFinished", Name="AbaConnectFault", Namespace="http://www.abacus.ch/abaconnect/2007.10/core/AbaConnectTypes")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        isFinishedResponse isFinished(isFinishedRequest request);
        
        // CODEGEN: Generating message contract since the operation interoperabilityTest is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="interoperabilityTest", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(AbaConnectFaultType), Action="interoperabilityTest", Name="AbaConnectFault", Namespace="http://www.abacus.ch/abaconnect/2007.10/core/AbaConnectTypes")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        interoperabilityTestResponse interoperabilityTest(interoperabilityTestRequest request);
        
        // CODEGEN: Generating message contract since the operation isAlive is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="isAlive", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(AbaConnectFaultType), Action="isAlive", Name="AbaConnectFault", Namespace="http://www.abacus.ch/abaconnect/2007.10/core/AbaConnectTypes")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        isAliveResponse isAlive(isAliveRequest request);
        
        // CODEGEN: Generating message contract since the operation delete is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="delete", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(AbaConnectFaultType), Action="delete", Name="AbaConnectFault", Namespace="http://www.abacus.ch/abaconnect/2007.10/core/AbaConnectTypes")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        deleteResponse delete(deleteRequest request);
        
        // CODEGEN: Generating message contract since the operation insert is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="insert", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(AbaConnectFaultType), Action="insert", Name="AbaConnectFault", Namespace="http://www.abacus.ch/abaconnect/2007.10/core/AbaConnectTypes")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        insertResponse insert(insertRequest request);
        
        // CODEGEN: Generating message contract since the operation update is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="update", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(AbaConnectFaultType), Action="update", Name="AbaConnectFault", Namespace="http://www.abacus.ch/abaconnect/2007.10/core/AbaConnectTypes")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        updateResponse update(updateRequest request);
        
        // CODEGEN: Generating message contract since the operation save is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="save", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(AbaConnectFaultType), Action="save", Name="AbaConnectFault", Namespace="http://www.abacus.ch/abaconnect/2007.10/core/AbaConnectTypes")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        saveResponse save(saveRequest request);
        
        // CODEGEN: Generating message contract since the operation defaultValues is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="defaultValues", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(AbaConnectFaultType), Action="defaultValues", Name="AbaConnectFault", Namespace="http://www.abacus.ch/abaconnect/2007.10/core/AbaConnectTypes")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        defaultValuesResponse defaultValues(defaultValuesRequest request);
        
        // CODEGEN: Generating message contract since the operation find is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="find", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(AbaConnectFaultType), Action="find", Name="AbaConnectFault", Namespace="http://www.abacus.ch/abaconnect/2007.10/core/AbaConnectTypes")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        findResponse find(findRequest request);
    }
}
