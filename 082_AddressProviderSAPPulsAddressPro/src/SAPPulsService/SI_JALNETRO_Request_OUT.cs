namespace AddressProvider.SAPPulsAddressProvider.SAPPulsService
{
    using System.CodeDom.Compiler;
    using System.ServiceModel;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    internal static class SAPPulsNamespace
    {
        public const string Rfc = "urn:sap-com:document:sap:rfc:functions";
        public const string SoapAction = "http://sap.com/xi/WebService/soap1.1";
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(Namespace = "urn:welvanex.ch:hr:jalnetro", ConfigurationName = "SAPPulsService.SI_JALNETRO_Request_OUT")]
    public interface SI_JALNETRO_Request_OUT
    {
        [OperationContract(Action = SAPPulsNamespace.SoapAction, ReplyAction = "*")]
        [FaultContract(typeof(_WELVANEX_HEHR_IF_ONEOFFIX_GETTOKEException), Action = SAPPulsNamespace.SoapAction,
            Name = "_-WELVANEX_-HEHR_IF_ONEOFFIX_GETTOKE.Exception", Namespace = SAPPulsNamespace.Rfc)]
        [XmlSerializerFormat(SupportFaults = true)]
        getTokenResponse getToken(getTokenRequest request);

        [OperationContract(Action = SAPPulsNamespace.SoapAction, ReplyAction = "*")]
        [FaultContract(typeof(_WELVANEX_HEHR_IF_ONEOFFIX_SEARCHException), Action = SAPPulsNamespace.SoapAction,
            Name = "_-WELVANEX_-HEHR_IF_ONEOFFIX_SEARCH.Exception", Namespace = SAPPulsNamespace.Rfc)]
        [XmlSerializerFormat(SupportFaults = true)]
        searchPersonResponse searchPerson(searchPersonRequest request);
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(WrapperName = "_-WELVANEX_-HEHR_IF_ONEOFFIX_GETTOKE", WrapperNamespace = SAPPulsNamespace.Rfc, IsWrapped = true)]
    public class getTokenRequest
    {
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string IV_USERNAME;
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(WrapperName = "_-WELVANEX_-HEHR_IF_ONEOFFIX_GETTOKEResponse", WrapperNamespace = SAPPulsNamespace.Rfc, IsWrapped = true)]
    public class getTokenResponse
    {
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string EV_TOKEN;
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(WrapperName = "_-WELVANEX_-HEHR_IF_ONEOFFIX_SEARCH", WrapperNamespace = SAPPulsNamespace.Rfc, IsWrapped = true)]
    public class searchPersonRequest
    {
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string IV_CHECK_OE;

        [MessageBodyMember(Namespace = "", Order = 1)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string IV_LAND1;

        [MessageBodyMember(Namespace = "", Order = 2)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string IV_NACHN;

        [MessageBodyMember(Namespace = "", Order = 3)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string IV_NAHVN;

        [MessageBodyMember(Namespace = "", Order = 4)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string IV_ORT01;

        [MessageBodyMember(Namespace = "", Order = 5)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string IV_PERNR;

        [MessageBodyMember(Namespace = "", Order = 6)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string IV_PSTLZ;

        [MessageBodyMember(Namespace = "", Order = 7)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string IV_STRAS;

        [MessageBodyMember(Namespace = "", Order = 8)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string IV_TOKEN;

        [MessageBodyMember(Namespace = "", Order = 9)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string IV_VORNA;
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [MessageContract(WrapperName = "_-WELVANEX_-HEHR_IF_ONEOFFIX_SEARCHResponse", WrapperNamespace = SAPPulsNamespace.Rfc, IsWrapped = true)]
    public class searchPersonResponse
    {
        [MessageBodyMember(Namespace = "", Order = 0)]
        [XmlArray(Form = XmlSchemaForm.Unqualified)]
        [XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public _WELVANEX_HEHR_IF_ONEOFFIX_S[] ET_ADR;
    }

    /// <summary>
    /// Detail of the RFC exception the search raises, e.g. for an invalid token.
    /// </summary>
    [GeneratedCode("svcutil", "4.0.30319.33440")]
    [XmlType(AnonymousType = true, Namespace = SAPPulsNamespace.Rfc)]
    public class _WELVANEX_HEHR_IF_ONEOFFIX_SEARCHException
    {
    }

    /// <summary>
    /// Detail of the RFC exception the token request raises for an unknown user.
    /// </summary>
    [GeneratedCode("svcutil", "4.0.30319.33440")]
    [XmlType(AnonymousType = true, Namespace = SAPPulsNamespace.Rfc)]
    public class _WELVANEX_HEHR_IF_ONEOFFIX_GETTOKEException
    {
    }
}
