// The messages and types of ZefixServicePortType, as far as the provider uses them.
namespace AddressProvider.ZefixAddressProvider.ZefixService {
    using System;
    using System.ServiceModel;
    using System.Xml.Serialization;
    
    
    internal static class Xmlns {
        internal const string Zefix = "http://www.e-service.admin.ch/zefix/2014-12-19";
        internal const string ECH0010 = "http://www.ech.ch/xmlns/eCH-0010/4";
        internal const string ECH0097 = "http://www.ech.ch/xmlns/eCH-0097/2";
    }
    
    #region Messages
    
    [MessageContract(IsWrapped=false)]
    public class GetSHABRefsByDateRequest {
        [MessageBodyMember(Name="GetSHABRefsByDateRequest", Namespace=Xmlns.Zefix, Order=0)]
        public getSHABRefsByDateRequestType getSHABRefsByDateRequest1;
    }
    
    [MessageContract(IsWrapped=false)]
    public class GetSHABRefsByDateResponse {
        [MessageBodyMember(Name="GetSHABRefsByDateResponse", Namespace=Xmlns.Zefix, Order=0)]
        public shabRefsByDateResponseType getSHABRefsByDateResponse1;
    }
    
    [MessageContract(IsWrapped=false)]
    public class GetSHABMessageRequest {
        [MessageBodyMember(Name="GetSHABMessageRequest", Namespace=Xmlns.Zefix, Order=0)]
        public getSHABMessageRequestType getSHABMessageRequest1;
    }
    
    [MessageContract(IsWrapped=false)]
    public class GetSHABMessageResponse {
        [MessageBodyMember(Name="GetSHABMessageResponse", Namespace=Xmlns.Zefix, Order=0)]
        public shabMessageResponseType getSHABMessageResponse1;
    }
    
    [MessageContract(IsWrapped=false)]
    public class GetLegalFormsRequest1 {
        [MessageBodyMember(Name="GetLegalFormsRequest", Namespace=Xmlns.Zefix, Order=0)]
        public getLegalFormsRequest getLegalFormsRequest;
    }
    
    [MessageContract(IsWrapped=false)]
    public class GetLegalFormsResponse {
        [MessageBodyMember(Name="GetLegalFormsResponse", Namespace=Xmlns.Zefix, Order=0)]
        public legalFormsResponseType getLegalFormsResponse1;
    }
    
    [MessageContract(IsWrapped=false)]
    public class GetBFSCommunitiesRequest1 {
        [MessageBodyMember(Name="GetBFSCommunitiesRequest", Namespace=Xmlns.Zefix, Order=0)]
        public getBFSCommunitiesRequest getBFSCommunitiesRequest;
    }
    
    [MessageContract(IsWrapped=false)]
    public class GetBFSCommunitiesResponse {
        [MessageBodyMember(Name="GetBFSCommunitiesResponse", Namespace=Xmlns.Zefix, Order=0)]
        public bfsCommunitiesResponseType getBFSCommunitiesResponse1;
    }
    
    [MessageContract(IsWrapped=false)]
    public class GetRegistryOfficesRequest1 {
        [MessageBodyMember(Name="GetRegistryOfficesRequest", Namespace=Xmlns.Zefix, Order=0)]
        public getRegistryOfficesRequest getRegistryOfficesRequest;
    }
    
    [MessageContract(IsWrapped=false)]
    public class GetRegistryOfficesResponse {
        [MessageBodyMember(Name="GetRegistryOfficesResponse", Namespace=Xmlns.Zefix, Order=0)]
        public registryOfficesResponseType getRegistryOfficesResponse1;
    }
    
    [MessageContract(IsWrapped=false)]
    public class GetByEHRAidDetailledRequest {
        [MessageBodyMember(Name="GetByEHRAidDetailledRequest", Namespace=Xmlns.Zefix, Order=0)]
        public getByEHRAidRequestType getByEHRAidDetailledRequest1;
    }
    
    [MessageContract(IsWrapped=false)]
    public class GetByEHRAidDetailledResponse {
        [MessageBodyMember(Name="GetByEHRAidDetailledResponse", Namespace=Xmlns.Zefix, Order=0)]
        public detailledResponseType getByEHRAidDetailledResponse1;
    }
    
    [MessageContract(IsWrapped=false)]
    public class GetByEHRAidFullRequest {
        [MessageBodyMember(Name="GetByEHRAidFullRequest", Namespace=Xmlns.Zefix, Order=0)]
        public getByEHRAidRequestType getByEHRAidFullRequest1;
    }
    
    [MessageContract(IsWrapped=false)]
    public class GetByEHRAidFullResponse {
        [MessageBodyMember(Name="GetByEHRAidFullResponse", Namespace=Xmlns.Zefix, Order=0)]
        public fullResponseType getByEHRAidFullResponse1;
    }
    
    [MessageContract(IsWrapped=false)]
    public class GetByCHidDetailledRequest {
        [MessageBodyMember(Name="GetByCHidDetailledRequest", Namespace=Xmlns.Zefix, Order=0)]
        public getByCHidRequestType getByCHidDetailledRequest1;
    }
    
    [MessageContract(IsWrapped=false)]
    public class GetByCHidDetailledResponse {
        [MessageBodyMember(Name="GetByCHidDetailledResponse", Namespace=Xmlns.Zefix, Order=0)]
        public detailledResponseType getByCHidDetailledResponse1;
    }
    
    [MessageContract(IsWrapped=false)]
    public class GetByCHidFullRequest {
        [MessageBodyMember(Name="GetByCHidFullRequest", Namespace=Xmlns.Zefix, Order=0)]
        public getByCHidRequestType getByCHidFullRequest1;
    }
    
    [MessageContract(IsWrapped=false)]
    public class GetByCHidFullResponse {
        [MessageBodyMember(Name="GetByCHidFullResponse", Namespace=Xmlns.Zefix, Order=0)]
        public fullResponseType getByCHidFullResponse1;
    }
    
    [MessageContract(IsWrapped=false)]
    public class GetByUidDetailledRequest {
        [MessageBodyMember(Name="GetByUidDetailledRequest", Namespace=Xmlns.Zefix, Order=0)]
        public getByUidRequestType getByUidDetailledRequest1;
    }
    
    [MessageContract(IsWrapped=false)]
    public class GetByUidDetailledResponse {
        [MessageBodyMember(Name="GetByUidDetailledResponse", Namespace=Xmlns.Zefix, Order=0)]
        public detailledResponseType getByUidDetailledResponse1;
    }
    
    [MessageContract(IsWrapped=false)]
    public class GetByUidFullRequest {
        [MessageBodyMember(Name="GetByUidFullRequest", Namespace=Xmlns.Zefix, Order=0)]
        public getByUidRequestType getByUidFullRequest1;
    }
    
    [MessageContract(IsWrapped=false)]
    public class GetByUidFullResponse {
        [MessageBodyMember(Name="GetByUidFullResponse", Namespace=Xmlns.Zefix, Order=0)]
        public fullResponseType getByUidFullResponse1;
    }
    
    [MessageContract(IsWrapped=false)]
    public class SearchByNameRequest1 {
        [MessageBodyMember(Name="SearchByNameRequest", Namespace=Xmlns.Zefix, Order=0)]
        public searchByNameRequest searchByNameRequest;
    }
    
    [MessageContract(IsWrapped=false)]
    public class SearchByNameResponse {
        [MessageBodyMember(Namespace=Xmlns.Zefix, Order=0)]
        public shortResponse shortResponse;
    }
    
    #endregion
    
    #region Requests
    
    [XmlType(Namespace=Xmlns.Zefix)]
    public class searchByNameRequest {
        public string name { get; set; }
        public bool active { get; set; }
    }
    
    [XmlType(Namespace=Xmlns.Zefix)]
    public class getByCHidRequestType {
        public string chid { get; set; }
    }
    
    [XmlType(Namespace=Xmlns.Zefix)]
    public class getByEHRAidRequestType {
    }
    
    [XmlType(Namespace=Xmlns.Zefix)]
    public class getByUidRequestType {
    }
    
    [XmlType(Namespace=Xmlns.Zefix)]
    public class getSHABRefsByDateRequestType {
    }
    
    [XmlType(Namespace=Xmlns.Zefix)]
    public class getSHABMessageRequestType {
    }
    
    [XmlType(Namespace=Xmlns.Zefix)]
    public class getLegalFormsRequest {
    }
    
    [XmlType(Namespace=Xmlns.Zefix)]
    public class getBFSCommunitiesRequest {
    }
    
    [XmlType(Namespace=Xmlns.Zefix)]
    public class getRegistryOfficesRequest {
    }
    
    #endregion
    
    #region Responses
    
    [XmlType(Namespace=Xmlns.Zefix)]
    public class shortResponse {
        [XmlElement("errors", typeof(errorsType))]
        [XmlElement("result", typeof(shortResponseResult))]
        public object Item { get; set; }
    }
    
    [XmlType(AnonymousType=true, Namespace=Xmlns.Zefix)]
    public class shortResponseResult {
        [XmlElement("companyInfo")]
        public companyInfoType[] companyInfo { get; set; }
    }
    
    [XmlType(Namespace=Xmlns.Zefix)]
    public class fullResponseType {
        [XmlElement("errors", typeof(errorsType))]
        [XmlElement("result", typeof(fullResponseTypeResult))]
        public object Item { get; set; }
    }
    
    [XmlType(AnonymousType=true, Namespace=Xmlns.Zefix)]
    public class fullResponseTypeResult {
        [XmlElement("companyInfo")]
        public companyFullInfoType[] companyInfo { get; set; }
    }
    
    [XmlType(Namespace=Xmlns.Zefix)]
    public class errorsType {
        [XmlElement("error")]
        public errorType[] error { get; set; }
    }
    
    [XmlType(Namespace=Xmlns.Zefix)]
    public class errorType {
        public string code { get; set; }
    }
    
    [XmlType(Namespace=Xmlns.Zefix)]
    public class detailledResponseType {
    }
    
    [XmlType(Namespace=Xmlns.Zefix)]
    public class shabRefsByDateResponseType {
    }
    
    [XmlType(Namespace=Xmlns.Zefix)]
    public class shabMessageResponseType {
    }
    
    [XmlType(Namespace=Xmlns.Zefix)]
    public class legalFormsResponseType {
    }
    
    [XmlType(Namespace=Xmlns.Zefix)]
    public class bfsCommunitiesResponseType {
    }
    
    [XmlType(Namespace=Xmlns.Zefix)]
    public class registryOfficesResponseType {
    }
    
    #endregion
    
    #region Companies
    
    [XmlType(Namespace=Xmlns.Zefix)]
    public class companyInfoType {
        public string chid { get; set; }
    }
    
    [XmlType(Namespace=Xmlns.Zefix)]
    public class companyFullInfoType {
        public string name { get; set; }
        [XmlElement("translation")]
        public translationType[] translation { get; set; }
        public string chid { get; set; }
        public string legalSeat { get; set; }
        public addressType address { get; set; }
        [XmlElement(DataType="date")]
        public DateTime radDate { get; set; }
        [XmlElement("shabPub")]
        public shabPubType[] shabPub { get; set; }
        public string webLink { get; set; }
    }
    
    [XmlType(Namespace=Xmlns.Zefix)]
    public class translationType {
        [XmlText]
        public string Value { get; set; }
    }
    
    [XmlType(Namespace=Xmlns.Zefix)]
    public class addressType {
        public addressInformationType addressInformation { get; set; }
    }
    
    [XmlType(Namespace=Xmlns.Zefix)]
    public class shabPubType {
        [XmlElement(DataType="date")]
        public DateTime shabDate { get; set; }
    }
    
    [XmlType(Namespace=Xmlns.ECH0010)]
    public class addressInformationType {
        public string street { get; set; }
        public string houseNumber { get; set; }
        public string town { get; set; }
        [XmlElement("foreignZipCode", typeof(string))]
        [XmlElement("swissZipCode", typeof(uint))]
        [XmlElement("swissZipCodeAddOn", typeof(string))]
        [XmlElement("swissZipCodeId", typeof(int))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items { get; set; }
        [XmlElement("ItemsElementName")]
        [XmlIgnore]
        public ItemsChoiceType[] ItemsElementName { get; set; }
        public string country { get; set; }
    }
    
    #endregion
    
    #region Known types
    
    [XmlType(Namespace=Xmlns.Zefix)]
    public class shabIndicatorsType {
    }
    
    [XmlType(Namespace=Xmlns.Zefix)]
    public class getSHABRefsByDateResponseType {
    }
    
    [XmlType(Namespace=Xmlns.Zefix)]
    public class getSHABMessageResponseType {
    }
    
    [XmlType(Namespace=Xmlns.Zefix)]
    public class getLegalFormsResponseType {
    }
    
    [XmlType(Namespace=Xmlns.Zefix)]
    public class getBFSCommunitiesResponseType {
    }
    
    [XmlType(Namespace=Xmlns.Zefix)]
    public class getRegistryOfficesResponseType {
    }
    
    [XmlType(Namespace=Xmlns.ECH0097)]
    public class organisationIdentificationType {
    }
    
    [XmlType(Namespace=Xmlns.ECH0010)]
    public class personMailAddressType {
    }
    
    [XmlType(Namespace=Xmlns.ECH0010)]
    public class organisationMailAddressType {
    }
    
    [XmlType(Namespace=Xmlns.ECH0010)]
    public class swissAddressInformationType {
    }
    
    #endregion
}
