namespace AddressProvider.NestAddressProvider.BasisService2018
{
    using System.Diagnostics;
    using System.CodeDom.Compiler;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class BasisServiceClient : System.ServiceModel.ClientBase<IBasisService2018>, IBasisService2018
    {
        
        public BasisServiceClient()
        {
        }
        
        public BasisServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName)
        {
        }
        
        public BasisServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public BasisServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public BasisServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }
        
        public SubjektKontaktpersonListenEintrag[] FindSubjektKontaktperson(FindSubjektKontaktpersonRequest req)
        {
            return base.Channel.FindSubjektKontaktperson(req);
        }
        
        public System.Threading.Tasks.Task<SubjektKontaktpersonListenEintrag[]> FindSubjektKontaktpersonAsync(FindSubjektKontaktpersonRequest req)
        {
            return base.Channel.FindSubjektKontaktpersonAsync(req);
        }
    }
}
