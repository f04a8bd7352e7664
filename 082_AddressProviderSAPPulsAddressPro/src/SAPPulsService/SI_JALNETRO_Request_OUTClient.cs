namespace AddressProvider.SAPPulsAddressProvider.SAPPulsService
{
    using System.Diagnostics;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.ServiceModel;

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class SI_JALNETRO_Request_OUTClient : System.ServiceModel.ClientBase<SI_JALNETRO_Request_OUT>, SI_JALNETRO_Request_OUT
    {
        public SI_JALNETRO_Request_OUTClient()
        { }

        public SI_JALNETRO_Request_OUTClient(string endpointConfigurationName) :
                base(endpointConfigurationName)
        { }

        public SI_JALNETRO_Request_OUTClient(string endpointConfigurationName, string remoteAddress) :
                base(endpointConfigurationName, remoteAddress)
        { }

        public SI_JALNETRO_Request_OUTClient(string endpointConfigurationName, EndpointAddress remoteAddress) :
                base(endpointConfigurationName, remoteAddress)
        { }

        public SI_JALNETRO_Request_OUTClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        { }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        getTokenResponse SI_JALNETRO_Request_OUT.getToken(getTokenRequest request)
        {
            return base.Channel.getToken(request);
        }

        public string getToken(string IV_USERNAME)
        {
            getTokenRequest inValue = new getTokenRequest();
            inValue.IV_USERNAME = IV_USERNAME;
            getTokenResponse retVal = ((SI_JALNETRO_Request_OUT)(this)).getToken(inValue);
            return retVal.EV_TOKEN;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        searchPersonResponse SI_JALNETRO_Request_OUT.searchPerson(searchPersonRequest request)
        {
            return base.Channel.searchPerson(request);
        }

        public _WELVANEX_HEHR_IF_ONEOFFIX_S[] searchPerson(string IV_CHECK_OE, string IV_LAND1, string IV_NACHN, string IV_NAHVN, string IV_ORT01, string IV_PERNR, string IV_PSTLZ, string IV_STRAS, string IV_TOKEN, string IV_VORNA)
        {
            searchPersonRequest inValue = new searchPersonRequest();
            inValue.IV_CHECK_OE = IV_CHECK_OE;
            inValue.IV_LAND1 = IV_LAND1;
            inValue.IV_NACHN = IV_NACHN;
            inValue.IV_NAHVN = IV_NAHVN;
            inValue.IV_ORT01 = IV_ORT01;
            inValue.IV_PERNR = IV_PERNR;
            inValue.IV_PSTLZ = IV_PSTLZ;
            inValue.IV_STRAS = IV_STRAS;
            inValue.IV_TOKEN = IV_TOKEN;
            inValue.IV_VORNA = IV_VORNA;
            searchPersonResponse retVal = ((SI_JALNETRO_Request_OUT)(this)).searchPerson(inValue);
            return retVal.ET_ADR;
        }
    }
}
