namespace AddressProvider.ZefixAddressProvider.ZefixSvc {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ZefixSvc.ZefixSvcSoap")]
    public interface ZefixSvcSoap {
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.Xml.XmlNode SearchById(string CHNr);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.Xml.XmlNode SearchByName(string Name, string Rechtsform, string EintragArt, string RegOfficeId, string Kanton, string LegSeatId, string Aktive, string Suchart, string MaxSize);
    }
}
