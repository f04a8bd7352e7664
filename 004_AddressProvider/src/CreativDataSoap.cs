[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(Namespace="http://web.om-apps.com/creativDataWebService/", ConfigurationName="CreativDataSoap")]
public interface CreativDataSoap {
    
    [System.ServiceModel.OperationContractAttribute(Action="http://web.om-apps.com/creativDataWebService/GetData", ReplyAction="*")]
    GetDataResponse GetData(GetDataRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://web.om-apps.com/creativDataWebService/HelloWorld", ReplyAction="*")]
    HelloWorldResponse HelloWorld(HelloWorldRequest request);
}
