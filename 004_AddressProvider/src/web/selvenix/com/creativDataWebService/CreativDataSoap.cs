namespace web.selvenix.com.creativDataWebService {
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CreativTable", Namespace="http://service.example/creativDataWebService/")]
    public class CreativTable : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string nameField;
        
        private CreativColumn[] columnsField;
        
        private CreativRow[] rowsField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public CreativColumn[] Columns {
            get {
                return this.columnsField;
            }
            set {
                this.columnsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public CreativRow[] Rows {
            get {
                return this.rowsField;
            }
            set {
                this.rowsField = value;
            }
        }
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
public class CreativDataSoapClient : System.ServiceModel.ClientBase<CreativDataSoap>, CreativDataSoap {
    
    public CreativDataSoapClient() {
    }
    
    public CreativDataSoapClient(string endpointConfigurationName) : 
            base(endpointConfigurationName) {
    }
    
    public CreativDataSoapClient(string endpointConfigurationName, string remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public CreativDataSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public CreativDataSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(binding, remoteAddress) {
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    GetDataResponse CreativDataSoap.GetData(GetDataRequest request) {
        return base.Channel.GetData(request);
    }

    public web.selvenix.com.creativDataWebService.CreativDataResponse GetData(string user, string password, string dataType, web.selvenix.com.creativDataWebService.CreativFilter[] filters) {
        GetDataRequest inValue = new GetDataRequest();
        inValue.Body = new GetDataRequestBody();
        inValue.Body.user = user;
        inValue.Body.password = password;
        inValue.Body.dataType = dataType;
        inValue.Body.filters = filters;
        GetDataResponse retVal = ((CreativDataSoap)(this)).GetData(inValue);
        return retVal.Body.GetDataResult;
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    HelloWorldResponse CreativDataSoap.HelloWorld(HelloWorldRequest request) {
        return base.Channel.HelloWorld(request);
    }

    public string HelloWorld() {
        HelloWorldRequest inValue = new HelloWorldRequest();
        inValue.Body = new HelloWorldRequestBody();
        HelloWorldResponse retVal = ((CreativDataSoap)(this)).HelloWorld(inValue);
        return retVal.Body.HelloWorldResult;
    }
}
