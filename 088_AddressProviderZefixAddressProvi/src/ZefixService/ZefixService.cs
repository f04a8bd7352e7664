namespace AddressProvider.ZefixAddressProvider.ZefixService {
    using System;
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.CodeDom.Compiler;
    using System.ServiceModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.ech.ch/xmlns/eCH-0010/4", IncludeInSchema=false)]
    public enum ItemsChoiceType {
        
        /// <remarks/>
        foreignZipCode,
        
        /// <remarks/>
        swissZipCode,
        
        /// <remarks/>
        swissZipCodeAddOn,
        
        /// <remarks/>
        swissZipCodeId,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.e-service.admin.ch/zefix/2014-12-19", IncludeInSchema=false)]
    public enum Item1ChoiceType {
        
        /// <remarks/>
        canton,
        
        /// <remarks/>
        legalSeatId,
        
        /// <remarks/>
        registerOfficeId,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.e-service.admin.ch/zefix/2014-12-19")]
    public enum cantonType {
        
        /// <remarks/>
        AG,
        
        /// <remarks/>
        AR,
        
        /// <remarks/>
        AI,
        
        /// <remarks/>
        BL,
        
        /// <remarks/>
        BS,
        
        /// <remarks/>
        BE,
        
        /// <remarks/>
        FR,
        
        /// <remarks/>
        GE,
        
        /// <remarks/>
        GL,
        
        /// <remarks/>
        GR,
        
        /// <remarks/>
        JU,
        
        /// <remarks/>
        LU,
        
        /// <remarks/>
        NE,
        
        /// <remarks/>
        NW,
        
        /// <remarks/>
        OW,
        
        /// <remarks/>
        SH,
        
        /// <remarks/>
        SZ,
        
        /// <remarks/>
        SG,
        
        /// <remarks/>
        SO,
        
        /// <remarks/>
        TI,
        
        /// <remarks/>
        TG,
        
        /// <remarks/>
        UR,
        
        /// <remarks/>
        VD,
        
        /// <remarks/>
        VS,
        
        /// <remarks/>
        ZG,
        
        /// <remarks/>
        ZH,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.ech.ch/xmlns/eCH-0010/4")]
    public enum mrMrsType {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1")]
        Item1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("2")]
        Item2,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("3")]
        Item3,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.e-service.admin.ch/zefix/2014-12-19", ConfigurationName="ZefixService.ZefixServicePortType")]
    public interface ZefixServicePortType {
        
        // CODEGEN: Das Element "GetSHABRefsByDateRequest" von Namespace "http://www.e-service.admin.ch/zefix/2014-12-19" erfordert zusätzliche Informationen zum Schema, die nicht vom WSDL-Schema abgeleitet werden können. Dies sind möglicherweise Name(n) von Parametern, die der WSDL-Schemadatei nicht entsprechen, oder zusätzliche Anmerkungen. Verwenden Sie die "/parameterStyle"-Option für Svcutil.exe, oder wählen Sie "Wrapped" für das Dienstverweis-Tool.
        [System.ServiceModel.OperationContractAttribute(Action="http://soap.zefix.admin.ch/GetSHABRefsByDate", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(shabIndicatorsType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getSHABRefsByDateResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getSHABMessageResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getLegalFormsResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getBFSCommunitiesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getRegistryOfficesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(organisationIdentificationType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(personMailAddressType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(organisationMailAddressType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(swissAddressInformationType))]
        GetSHABRefsByDateResponse GetSHABRefsByDate(GetSHABRefsByDateRequest request);
        
        // CODEGEN: Das Element "GetSHABMessageRequest" von Namespace "http://www.e-service.admin.ch/zefix/2014-12-19" erfordert zusätzliche Informationen zum Schema, die nicht vom WSDL-Schema abgeleitet werden können. Dies sind möglicherweise Name(n) von Parametern, die der WSDL-Schemadatei nicht entsprechen, oder zusätzliche Anmerkungen. Verwenden Sie die "/parameterStyle"-Option für Svcutil.exe, oder wählen Sie "Wrapped" für das Dienstverweis-Tool.
        [System.ServiceModel.OperationContractAttribute(Action="http://soap.zefix.admin.ch/GetSHABMessage", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(shabIndicatorsType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getSHABRefsByDateResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getSHABMessageResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getLegalFormsResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getBFSCommunitiesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getRegistryOfficesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(organisationIdentificationType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(personMailAddressType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(organisationMailAddressType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(swissAddressInformationType))]
        GetSHABMessageResponse GetSHABMessage(GetSHABMessageRequest request);
        
        // CODEGEN: Das Element "GetLegalFormsRequest" von Namespace "http://www.e-service.admin.ch/zefix/2014-12-19" erfordert zusätzliche Informationen zum Schema, die nicht vom WSDL-Schema abgeleitet werden können. Dies sind möglicherweise Name(n) von Parametern, die der WSDL-Schemadatei nicht entsprechen, oder zusätzliche Anmerkungen. Verwenden Sie die "/parameterStyle"-Option für Svcutil.exe, oder wählen Sie "Wrapped" für das Dienstverweis-Tool.
        [System.ServiceModel.OperationContractAttribute(Action="http://soap.zefix.admin.ch/GetLegalForms", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(shabIndicatorsType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getSHABRefsByDateResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getSHABMessageResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getLegalFormsResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getBFSCommunitiesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getRegistryOfficesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(organisationIdentificationType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(personMailAddressType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(organisationMailAddressType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(swissAddressInformationType))]
        GetLegalFormsResponse GetLegalForms(GetLegalFormsRequest1 request);
        
        // CODEGEN: Das Element "GetBFSCommunitiesRequest" von Namespace "http://www.e-service.admin.ch/zefix/2014-12-19" erfordert zusätzliche Informationen zum Schema, die nicht vom WSDL-Schema abgeleitet werden können. Dies sind möglicherweise Name(n) von Parametern, die der WSDL-Schemadatei nicht entsprechen, oder zusätzliche Anmerkungen. Verwenden Sie die "/parameterStyle"-Option für Svcutil.exe, oder wählen Sie "Wrapped" für das Dienstverweis-Tool.
        [System.ServiceModel.OperationContractAttribute(Action="http://soap.zefix.admin.ch/GetBFSCommunities", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(shabIndicatorsType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getSHABRefsByDateResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getSHABMessageResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getLegalFormsResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getBFSCommunitiesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getRegistryOfficesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(organisationIdentificationType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(personMailAddressType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(organisationMailAddressType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(swissAddressInformationType))]
        GetBFSCommunitiesResponse GetBFSCommunities(GetBFSCommunitiesRequest1 request);
        
        // CODEGEN: Das Element "GetRegistryOfficesRequest" von Namespace "http://www.e-service.admin.ch/zefix/2014-12-19" erfordert zusätzliche Informationen zum Schema, die nicht vom WSDL-Schema abgeleitet werden können. Dies sind möglicherweise Name(n) von Parametern, die der WSDL-Schemadatei nicht entsprechen, oder zusätzliche Anmerkungen. Verwenden Sie die "/parameterStyle"-Option für Svcutil.exe, oder wählen Sie "Wrapped" für das Dienstverweis-Tool.
        [System.ServiceModel.OperationContractAttribute(Action="http://soap.zefix.admin.ch/GetRegistryOffices", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(shabIndicatorsType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getSHABRefsByDateResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getSHABMessageResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getLegalFormsResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getBFSCommunitiesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getRegistryOfficesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(organisationIdentificationType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(personMailAddressType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(organisationMailAddressType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(swissAddressInformationType))]
        GetRegistryOfficesResponse GetRegistryOffices(GetRegistryOfficesRequest1 request);
        
        // CODEGEN: Das Element "GetByEHRAidDetailledRequest" von Namespace "http://www.e-service.admin.ch/zefix/2014-12-19" erfordert zusätzliche Informationen zum Schema, die nicht vom WSDL-Schema abgeleitet werden können. Dies sind möglicherweise Name(n) von Parametern, die der WSDL-Schemadatei nicht entsprechen, oder zusätzliche Anmerkungen. Verwenden Sie die "/parameterStyle"-Option für Svcutil.exe, oder wählen Sie "Wrapped" für das Dienstverweis-Tool.
        [System.ServiceModel.OperationContractAttribute(Action="http://soap.zefix.admin.ch/GetByEHRAidDetailled", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(shabIndicatorsType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getSHABRefsByDateResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getSHABMessageResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getLegalFormsResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getBFSCommunitiesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getRegistryOfficesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(organisationIdentificationType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(personMailAddressType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(organisationMailAddressType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(swissAddressInformationType))]
        GetByEHRAidDetailledResponse GetByEHRAidDetailled(GetByEHRAidDetailledRequest request);
        
        // CODEGEN: Das Element "GetByEHRAidFullRequest" von Namespace "http://www.e-service.admin.ch/zefix/2014-12-19" erfordert zusätzliche Informationen zum Schema, die nicht vom WSDL-Schema abgeleitet werden können. Dies sind möglicherweise Name(n) von Parametern, die der WSDL-Schemadatei nicht entsprechen, oder zusätzliche Anmerkungen. Verwenden Sie die "/parameterStyle"-Option für Svcutil.exe, oder wählen Sie "Wrapped" für das Dienstverweis-Tool.
        [System.ServiceModel.OperationContractAttribute(Action="http://soap.zefix.admin.ch/GetByEHRAidFull", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(shabIndicatorsType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getSHABRefsByDateResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getSHABMessageResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getLegalFormsResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getBFSCommunitiesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getRegistryOfficesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(organisationIdentificationType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(personMailAddressType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(organisationMailAddressType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(swissAddressInformationType))]
        GetByEHRAidFullResponse GetByEHRAidFull(GetByEHRAidFullRequest request);
        
        // CODEGEN: Das Element "GetByCHidDetailledRequest" von Namespace "http://www.e-service.admin.ch/zefix/2014-12-19" erfordert zusätzliche Informationen zum Schema, die nicht vom WSDL-Schema abgeleitet werden können. Dies sind möglicherweise Name(n) von Parametern, die der WSDL-Schemadatei nicht entsprechen, oder zusätzliche Anmerkungen. Verwenden Sie die "/parameterStyle"-Option für Svcutil.exe, oder wählen Sie "Wrapped" für das Dienstverweis-Tool.
        [System.ServiceModel.OperationContractAttribute(Action="http://soap.zefix.admin.ch/GetByCHidDetailled", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(shabIndicatorsType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getSHABRefsByDateResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getSHABMessageResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getLegalFormsResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getBFSCommunitiesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getRegistryOfficesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(organisationIdentificationType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(personMailAddressType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(organisationMailAddressType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(swissAddressInformationType))]
        GetByCHidDetailledResponse GetByCHidDetailled(GetByCHidDetailledRequest request);
        
        // CODEGEN: Das Element "GetByCHidFullRequest" von Namespace "http://www.e-service.admin.ch/zefix/2014-12-19" erfordert zusätzliche Informationen zum Schema, die nicht vom WSDL-Schema abgeleitet werden können. Dies sind möglicherweise Name(n) von Parametern, die der WSDL-Schemadatei nicht entsprechen, oder zusätzliche Anmerkungen. Verwenden Sie die "/parameterStyle"-Option für Svcutil.exe, oder wählen Sie "Wrapped" für das Dienstverweis-Tool.
        [System.ServiceModel.OperationContractAttribute(Action="http://soap.zefix.admin.ch/GetByCHidFull", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(shabIndicatorsType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getSHABRefsByDateResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getSHABMessageResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getLegalFormsResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getBFSCommunitiesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getRegistryOfficesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(organisationIdentificationType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(personMailAddressType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(organisationMailAddressType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(swissAddressInformationType))]
        GetByCHidFullResponse GetByCHidFull(GetByCHidFullRequest request);
        
        // CODEGEN: Das Element "GetByUidDetailledRequest" von Namespace "http://www.e-service.admin.ch/zefix/2014-12-19" erfordert zusätzliche Informationen zum Schema, die nicht vom WSDL-Schema abgeleitet werden können. Dies sind möglicherweise Name(n) von Parametern, die der WSDL-Schemadatei nicht entsprechen, oder zusätzliche Anmerkungen. Verwenden Sie die "/parameterStyle"-Option für Svcutil.exe, oder wählen Sie "Wrapped" für das Dienstverweis-Tool.
        [System.ServiceModel.OperationContractAttribute(Action="http://soap.zefix.admin.ch/GetByUidDetailled", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(shabIndicatorsType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getSHABRefsByDateResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getSHABMessageResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getLegalFormsResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getBFSCommunitiesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getRegistryOfficesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(organisationIdentificationType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(personMailAddressType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(organisationMailAddressType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(swissAddressInformationType))]
        GetByUidDetailledResponse GetByUidDetailled(GetByUidDetailledRequest request);
        
        // CODEGEN: Das Element "GetByUidFullRequest" von Namespace "http://www.e-service.admin.ch/zefix/2014-12-19" erfordert zusätzliche Informationen zum Schema, die nicht vom WSDL-Schema abgeleitet werden können. Dies sind möglicherweise Name(n) von Parametern, die der WSDL-Schemadatei nicht entsprechen, oder zusätzliche Anmerkungen. Verwenden Sie die "/parameterStyle"-Option für Svcutil.exe, oder wählen Sie "Wrapped" für das Dienstverweis-Tool.
        [System.ServiceModel.OperationContractAttribute(Action="http://soap.zefix.admin.ch/GetByUidFull", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(shabIndicatorsType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getSHABRefsByDateResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getSHABMessageResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getLegalFormsResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getBFSCommunitiesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getRegistryOfficesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(organisationIdentificationType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(personMailAddressType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(organisationMailAddressType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(swissAddressInformationType))]
        GetByUidFullResponse GetByUidFull(GetByUidFullRequest request);
        
        // CODEGEN: Das Element "SearchByNameRequest" von Namespace "http://www.e-service.admin.ch/zefix/2014-12-19" erfordert zusätzliche Informationen zum Schema, die nicht vom WSDL-Schema abgeleitet werden können. Dies sind möglicherweise Name(n) von Parametern, die der WSDL-Schemadatei nicht entsprechen, oder zusätzliche Anmerkungen. Verwenden Sie die "/parameterStyle"-Option für Svcutil.exe, oder wählen Sie "Wrapped" für das Dienstverweis-Tool.
        [System.ServiceModel.OperationContractAttribute(Action="http://soap.zefix.admin.ch/SearchByName", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(shabIndicatorsType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getSHABRefsByDateResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getSHABMessageResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getLegalFormsResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getBFSCommunitiesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(getRegistryOfficesResponseType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(organisationIdentificationType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(personMailAddressType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(organisationMailAddressType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(swissAddressInformationType))]
        SearchByNameResponse SearchByName(SearchByNameRequest1 request);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ZefixServicePortTypeClient : System.ServiceModel.ClientBase<ZefixService.ZefixServicePortType>, ZefixService.ZefixServicePortType {
        
        public ZefixServicePortTypeClient() {
        }
        
        public ZefixServicePortTypeClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ZefixServicePortTypeClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ZefixServicePortTypeClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ZefixServicePortTypeClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ZefixService.GetSHABRefsByDateResponse ZefixServicePortType.GetSHABRefsByDate(ZefixService.GetSHABRefsByDateRequest request) {
            return base.Channel.GetSHABRefsByDate(request);
        }
        
        public ZefixService.shabRefsByDateResponseType GetSHABRefsByDate(ZefixService.getSHABRefsByDateRequestType getSHABRefsByDateRequest1) {
            ZefixService.GetSHABRefsByDateRequest inValue = new ZefixService.GetSHABRefsByDateRequest();
            inValue.getSHABRefsByDateRequest1 = getSHABRefsByDateRequest1;
            ZefixService.GetSHABRefsByDateResponse retVal = ((ZefixService.ZefixServicePortType)(this)).GetSHABRefsByDate(inValue);
            return retVal.getSHABRefsByDateResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ZefixService.GetSHABMessageResponse ZefixService.ZefixServicePortType.GetSHABMessage(ZefixService.GetSHABMessageRequest request) {
            return base.Channel.GetSHABMessage(request);
        }
        
        public shabMessageResponseType GetSHABMessage(getSHABMessageRequestType getSHABMessageRequest1) {
            ZefixService.GetSHABMessageRequest inValue = new ZefixService.GetSHABMessageRequest();
            inValue.getSHABMessageRequest1 = getSHABMessageRequest1;
            ZefixService.GetSHABMessageResponse retVal = ((ZefixService.ZefixServicePortType)(this)).GetSHABMessage(inValue);
            return retVal.getSHABMessageResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ZefixService.GetLegalFormsResponse ZefixService.ZefixServicePortType.GetLegalForms(ZefixService.GetLegalFormsRequest1 request) {
            return base.Channel.GetLegalForms(request);
        }
        
        public legalFormsResponseType GetLegalForms(getLegalFormsRequest getLegalFormsRequest) {
            ZefixService.GetLegalFormsRequest1 inValue = new ZefixService.GetLegalFormsRequest1();
            inValue.getLegalFormsRequest = getLegalFormsRequest;
            ZefixService.GetLegalFormsResponse retVal = ((ZefixService.ZefixServicePortType)(this)).GetLegalForms(inValue);
            return retVal.getLegalFormsResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ZefixService.GetBFSCommunitiesResponse ZefixService.ZefixServicePortType.GetBFSCommunities(ZefixService.GetBFSCommunitiesRequest1 request) {
            return base.Channel.GetBFSCommunities(request);
        }
        
        public bfsCommunitiesResponseType GetBFSCommunities(getBFSCommunitiesRequest getBFSCommunitiesRequest) {
            ZefixService.GetBFSCommunitiesRequest1 inValue = new ZefixService.GetBFSCommunitiesRequest1();
            inValue.getBFSCommunitiesRequest = getBFSCommunitiesRequest;
            ZefixService.GetBFSCommunitiesResponse retVal = ((ZefixService.ZefixServicePortType)(this)).GetBFSCommunities(inValue);
            return retVal.getBFSCommunitiesResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ZefixService.GetRegistryOfficesResponse ZefixService.ZefixServicePortType.GetRegistryOffices(ZefixService.GetRegistryOfficesRequest1 request) {
            return base.Channel.GetRegistryOffices(request);
        }
        
        public registryOfficesResponseType GetRegistryOffices(getRegistryOfficesRequest getRegistryOfficesRequest) {
            ZefixService.GetRegistryOfficesRequest1 inValue = new ZefixService.GetRegistryOfficesRequest1();
            inValue.getRegistryOfficesRequest = getRegistryOfficesRequest;
            ZefixService.GetRegistryOfficesResponse retVal = ((ZefixService.ZefixServicePortType)(this)).GetRegistryOffices(inValue);
            return retVal.getRegistryOfficesResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ZefixService.GetByEHRAidDetailledResponse ZefixService.ZefixServicePortType.GetByEHRAidDetailled(ZefixService.GetByEHRAidDetailledRequest request) {
            return base.Channel.GetByEHRAidDetailled(request);
        }
        
        public detailledResponseType GetByEHRAidDetailled(getByEHRAidRequestType getByEHRAidDetailledRequest1) {
            ZefixService.GetByEHRAidDetailledRequest inValue = new ZefixService.GetByEHRAidDetailledRequest();
            inValue.getByEHRAidDetailledRequest1 = getByEHRAidDetailledRequest1;
            ZefixService.GetByEHRAidDetailledResponse retVal = ((ZefixService.ZefixServicePortType)(this)).GetByEHRAidDetailled(inValue);
            return retVal.getByEHRAidDetailledResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ZefixService.GetByEHRAidFullResponse ZefixService.ZefixServicePortType.GetByEHRAidFull(ZefixService.GetByEHRAidFullRequest request) {
            return base.Channel.GetByEHRAidFull(request);
        }
        
        public fullResponseType GetByEHRAidFull(getByEHRAidRequestType getByEHRAidFullRequest1) {
            ZefixService.GetByEHRAidFullRequest inValue = new ZefixService.GetByEHRAidFullRequest();
            inValue.getByEHRAidFullRequest1 = getByEHRAidFullRequest1;
            ZefixService.GetByEHRAidFullResponse retVal = ((ZefixService.ZefixServicePortType)(this)).GetByEHRAidFull(inValue);
            return retVal.getByEHRAidFullResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ZefixService.GetByCHidDetailledResponse ZefixService.ZefixServicePortType.GetByCHidDetailled(ZefixService.GetByCHidDetailledRequest request) {
            return base.Channel.GetByCHidDetailled(request);
        }
        
        public detailledResponseType GetByCHidDetailled(getByCHidRequestType getByCHidDetailledRequest1) {
            ZefixService.GetByCHidDetailledRequest inValue = new ZefixService.GetByCHidDetailledRequest();
            inValue.getByCHidDetailledRequest1 = getByCHidDetailledRequest1;
            ZefixService.GetByCHidDetailledResponse retVal = ((ZefixService.ZefixServicePortType)(this)).GetByCHidDetailled(inValue);
            return retVal.getByCHidDetailledResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ZefixService.GetByCHidFullResponse ZefixService.ZefixServicePortType.GetByCHidFull(ZefixService.GetByCHidFullRequest request) {
            return base.Channel.GetByCHidFull(request);
        }
        
        public fullResponseType GetByCHidFull(getByCHidRequestType getByCHidFullRequest1) {
            ZefixService.GetByCHidFullRequest inValue = new ZefixService.GetByCHidFullRequest();
            inValue.getByCHidFullRequest1 = getByCHidFullRequest1;
            ZefixService.GetByCHidFullResponse retVal = ((ZefixService.ZefixServicePortType)(this)).GetByCHidFull(inValue);
            return retVal.getByCHidFullResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ZefixService.GetByUidDetailledResponse ZefixService.ZefixServicePortType.GetByUidDetailled(ZefixService.GetByUidDetailledRequest request) {
            return base.Channel.GetByUidDetailled(request);
        }
        
        public detailledResponseType GetByUidDetailled(getByUidRequestType getByUidDetailledRequest1) {
            ZefixService.GetByUidDetailledRequest inValue = new ZefixService.GetByUidDetailledRequest();
            inValue.getByUidDetailledRequest1 = getByUidDetailledRequest1;
            ZefixService.GetByUidDetailledResponse retVal = ((ZefixService.ZefixServicePortType)(this)).GetByUidDetailled(inValue);
            return retVal.getByUidDetailledResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ZefixService.GetByUidFullResponse ZefixService.ZefixServicePortType.GetByUidFull(ZefixService.GetByUidFullRequest request) {
            return base.Channel.GetByUidFull(request);
        }
        
        public fullResponseType GetByUidFull(getByUidRequestType getByUidFullRequest1) {
            ZefixService.GetByUidFullRequest inValue = new ZefixService.GetByUidFullRequest();
            inValue.getByUidFullRequest1 = getByUidFullRequest1;
            ZefixService.GetByUidFullResponse retVal = ((ZefixService.ZefixServicePortType)(this)).GetByUidFull(inValue);
            return retVal.getByUidFullResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ZefixService.SearchByNameResponse ZefixService.ZefixServicePortType.SearchByName(ZefixService.SearchByNameRequest1 request) {
            return base.Channel.SearchByName(request);
        }
        
        public shortResponse SearchByName(searchByNameRequest searchByNameRequest) {
            ZefixService.SearchByNameRequest1 inValue = new ZefixService.SearchByNameRequest1();
            inValue.searchByNameRequest = searchByNameRequest;
            ZefixService.SearchByNameResponse retVal = ((ZefixService.ZefixServicePortType)(this)).SearchByName(inValue);
            return retVal.shortResponse;
        }
    }
}
