[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public class GetDataRequest {
    
    [System.ServiceModel.MessageBodyMemberAttribute(Name="GetData", Namespace="http://web.om-apps.com/creativDataWebService/", Order=0)]
    public GetDataRequestBody Body;
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Runtime.Serialization.DataContractAttribute(Namespace="http://web.om-apps.com/creativDataWebService/")]
public class GetDataRequestBody {
    
    [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
    public string user;
    
    [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
    public string password;
    
    [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
    public string dataType;
    
    [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
    public web.selvenix.com.creativDataWebService.CreativFilter[] filters;
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public class GetDataResponse {
    
    [System.ServiceModel.MessageBodyMemberAttribute(Name="GetDataResponse", Namespace="http://web.om-apps.com/creativDataWebService/", Order=0)]
    public GetDataResponseBody Body;
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Runtime.Serialization.DataContractAttribute(Namespace="http://web.om-apps.com/creativDataWebService/")]
public class GetDataResponseBody {
    
    [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
    public web.selvenix.com.creativDataWebService.CreativDataResponse GetDataResult;
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public class HelloWorldRequest {
    
    [System.ServiceModel.MessageBodyMemberAttribute(Name="HelloWorld", Namespace="http://web.om-apps.com/creativDataWebService/", Order=0)]
    public HelloWorldRequestBody Body;
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Runtime.Serialization.DataContractAttribute()]
public class HelloWorldRequestBody {
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public class HelloWorldResponse {
    
    [System.ServiceModel.MessageBodyMemberAttribute(Name="HelloWorldResponse", Namespace="http://web.om-apps.com/creativDataWebService/", Order=0)]
    public HelloWorldResponseBody Body;
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Runtime.Serialization.DataContractAttribute(Namespace="http://web.om-apps.com/creativDataWebService/")]
public class HelloWorldResponseBody {
    
    [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
    public string HelloWorldResult;
}
