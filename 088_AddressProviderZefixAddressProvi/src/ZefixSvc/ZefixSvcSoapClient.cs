namespace AddressProvider.ZefixAddressProvider.ZefixSvc {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ZefixSvcSoapClient : System.ServiceModel.ClientBase<AddressProvider.ZefixAddressProvider.ZefixSvc.ZefixSvcSoap>, AddressProvider.ZefixAddressProvider.ZefixSvc.ZefixSvcSoap {
        
        public ZefixSvcSoapClient() {
        }
        
        public ZefixSvcSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ZefixSvcSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ZefixSvcSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ZefixSvcSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public System.Xml.XmlNode SearchById(string CHNr) {
            return base.Channel.SearchById(CHNr);
        }
        
        public System.Xml.XmlNode SearchByName(string Name, string Rechtsform, string EintragArt, string RegOfficeId, string Kanton, string LegSeatId, string Aktive, string Suchart, string MaxSize) {
            return base.Channel.SearchByName(Name, Rechtsform, EintragArt, RegOfficeId, Kanton, LegSeatId, Aktive, Suchart, MaxSize);
        }
    }
}
