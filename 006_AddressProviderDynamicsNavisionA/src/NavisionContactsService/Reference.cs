namespace AddressProvider.DynamicsNavisionAddressProvider.NavisionContactsService {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", ConfigurationName="NavisionContactsService.ContactsJalneTro_Port")]
    public interface ContactsJalneTro_Port {
        
        // CODEGEN: Generating message contract since the wrapper name (Read) of message Read does not match the default value (Read_2)
        [System.ServiceModel.OperationContractAttribute(Action="urn:microsoft-dynamics-schemas/page/contactsjalnetro:Read", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Read_Result Read(Read request);
        
        // CODEGEN: Generating message contract since the wrapper name (ReadByRecId) of message ReadByRecId does not match the default value (ReadByRecId_2)
        [System.ServiceModel.OperationContractAttribute(Action="urn:microsoft-dynamics-schemas/page/contactsjalnetro:ReadByRecId", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ReadByRecId_Result ReadByRecId(ReadByRecId request);
        
        // CODEGEN: Generating message contract since the wrapper name (ReadMultiple) of message ReadMultiple does not match the default value (ReadMultiple_2)
        [System.ServiceModel.OperationContractAttribute(Action="urn:microsoft-dynamics-schemas/page/contactsjalnetro:ReadMultiple", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ReadMultiple_Result ReadMultiple(ReadMultiple request);
        
        // CODEGEN: Generating message contract since the wrapper name (IsUpdated) of message IsUpdated does not match the default value (IsUpdated_2)
        [System.ServiceModel.OperationContractAttribute(Action="urn:microsoft-dynamics-schemas/page/contactsjalnetro:IsUpdated", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        IsUpdated_Result IsUpdated(IsUpdated request);
        
        // CODEGEN: Generating message contract since the wrapper name (GetRecIdFromKey) of message GetRecIdFromKey does not match the default value (GetRecIdFromKey_2)
        [System.ServiceModel.OperationContractAttribute(Action="urn:microsoft-dynamics-schemas/page/contactsjalnetro:GetRecIdFromKey", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetRecIdFromKey_Result GetRecIdFromKey(GetRecIdFromKey request);
        
        // CODEGEN: Generating message contract since the wrapper name (Delete_Mailing_List) of message Delete_Mailing_List does not match the default value (Delete_Mailing_List_2)
        [System.ServiceModel.OperationContractAttribute(Action="urn:microsoft-dynamics-schemas/page/contactsjalnetro:Delete_Mailing_List", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Delete_Mailing_List_Result Delete_Mailing_List(Delete_Mailing_List request);
        
        // CODEGEN: Generating message contract since the wrapper name (Delete_Business_Relations) of message Delete_Business_Relations does not match the default value (Delete_Business_Relations_2)
        [System.ServiceModel.OperationContractAttribute(Action="urn:microsoft-dynamics-schemas/page/contactsjalnetro:Delete_Business_Relations" +
            "", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Delete_Business_Relations_Result Delete_Business_Relations(Delete_Business_Relations request);
        
        // CODEGEN: Generating message contract since the wrapper name (Delete_Industry_Groups) of message Delete_Industry_Groups does not match the default value (Delete_Industry_Groups_2)
        [System.ServiceModel.OperationContractAttribute(Action="urn:microsoft-dynamics-schemas/page/contactsjalnetro:Delete_Industry_Groups", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Delete_Industry_Groups_Result Delete_Industry_Groups(Delete_Industry_Groups request);
        
        // CODEGEN: Generating message contract since the wrapper name (Delete_Responsibilities) of message Delete_Responsibilities does not match the default value (Delete_Responsibilities_2)
        [System.ServiceModel.OperationContractAttribute(Action="urn:microsoft-dynamics-schemas/page/contactsjalnetro:Delete_Responsibilities", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Delete_Responsibilities_Result Delete_Responsibilities(Delete_Responsibilities request);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ContactsJalneTro_PortClient : System.ServiceModel.ClientBase<ContactsJalneTro_Port>, ContactsJalneTro_Port {
        
        public ContactsJalneTro_PortClient() {
        }
        
        public ContactsJalneTro_PortClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ContactsJalneTro_PortClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ContactsJalneTro_PortClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ContactsJalneTro_PortClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Read_Result AddressProvider.DynamicsNavisionAddressProvider.NavisionContactsService.ContactsJalneTro_Port.Read(Read request) {
            return base.Channel.Read(request);
        }
        
        public ContactsJalneTro Read(string No) {
            Read inValue = new Read();
            inValue.No = No;
            Read_Result retVal = ((ContactsJalneTro_Port)(this)).Read(inValue);
            return retVal.ContactsJalneTro;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ReadByRecId_Result AddressProvider.DynamicsNavisionAddressProvider.NavisionContactsService.ContactsJalneTro_Port.ReadByRecId(ReadByRecId request) {
            return base.Channel.ReadByRecId(request);
        }
        
        public ContactsJalneTro ReadByRecId(string recId) {
            ReadByRecId inValue = new ReadByRecId();
            inValue.recId = recId;
            ReadByRecId_Result retVal = ((ContactsJalneTro_Port)(this)).ReadByRecId(inValue);
            return retVal.ContactsJalneTro;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ReadMultiple_Result AddressProvider.DynamicsNavisionAddressProvider.NavisionContactsService.ContactsJalneTro_Port.ReadMultiple(ReadMultiple request) {
            return base.Channel.ReadMultiple(request);
        }
        
        public ContactsJalneTro[] ReadMultiple(ContactsJalneTro_Filter[] filter, string bookmarkKey, int setSize) {
            ReadMultiple inValue = new ReadMultiple();
            inValue.filter = filter;
            inValue.bookmarkKey = bookmarkKey;
            inValue.setSize = setSize;
            ReadMultiple_Result retVal = ((ContactsJalneTro_Port)(this)).ReadMultiple(inValue);
            return retVal.ReadMultiple_Result1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        IsUpdated_Result AddressProvider.DynamicsNavisionAddressProvider.NavisionContactsService.ContactsJalneTro_Port.IsUpdated(IsUpdated request) {
            return base.Channel.IsUpdated(request);
        }
        
        public bool IsUpdated(string Key) {
            IsUpdated inValue = new IsUpdated();
            inValue.Key = Key;
            IsUpdated_Result retVal = ((ContactsJalneTro_Port)(this)).IsUpdated(inValue);
            return retVal.IsUpdated_Result1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetRecIdFromKey_Result AddressProvider.DynamicsNavisionAddressProvider.NavisionContactsService.ContactsJalneTro_Port.GetRecIdFromKey(GetRecIdFromKey request) {
            return base.Channel.GetRecIdFromKey(request);
        }
        
        public string GetRecIdFromKey(string Key) {
            GetRecIdFromKey inValue = new GetRecIdFromKey();
            inValue.Key = Key;
            GetRecIdFromKey_Result retVal = ((ContactsJalneTro_Port)(this)).GetRecIdFromKey(inValue);
            return retVal.GetRecIdFromKey_Result1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Delete_Mailing_List_Result AddressProvider.DynamicsNavisionAddressProvider.NavisionContactsService.ContactsJalneTro_Port.Delete_Mailing_List(Delete_Mailing_List request) {
            return base.Channel.Delete_Mailing_List(request);
        }
        
        public bool Delete_Mailing_List(string Mailing_List_Key) {
            Delete_Mailing_List inValue = new Delete_Mailing_List();
            inValue.Mailing_List_Key = Mailing_List_Key;
            Delete_Mailing_List_Result retVal = ((ContactsJalneTro_Port)(this)).Delete_Mailing_List(inValue);
            return retVal.Delete_Mailing_List_Result1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Delete_Business_Relations_Result AddressProvider.DynamicsNavisionAddressProvider.NavisionContactsService.ContactsJalneTro_Port.Delete_Business_Relations(Delete_Business_Relations request) {
            return base.Channel.Delete_Business_Relations(request);
        }
        
        public bool Delete_Business_Relations(string Business_Relations_Key) {
            Delete_Business_Relations inValue = new Delete_Business_Relations();
            inValue.Business_Relations_Key = Business_Relations_Key;
            Delete_Business_Relations_Result retVal = ((ContactsJalneTro_Port)(this)).Delete_Business_Relations(inValue);
            return retVal.Delete_Business_Relations_Result1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Delete_Industry_Groups_Result AddressProvider.DynamicsNavisionAddressProvider.NavisionContactsService.ContactsJalneTro_Port.Delete_Industry_Groups(Delete_Industry_Groups request) {
            return base.Channel.Delete_Industry_Groups(request);
        }
        
        public bool Delete_Industry_Groups(string Industry_Groups_Key) {
            Delete_Industry_Groups inValue = new Delete_Industry_Groups();
            inValue.Industry_Groups_Key = Industry_Groups_Key;
            Delete_Industry_Groups_Result retVal = ((ContactsJalneTro_Port)(this)).Delete_Industry_Groups(inValue);
            return retVal.Delete_Industry_Groups_Result1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Delete_Responsibilities_Result AddressProvider.DynamicsNavisionAddressProvider.NavisionContactsService.ContactsJalneTro_Port.Delete_Responsibilities(Delete_Responsibilities request) {
            return base.Channel.Delete_Responsibilities(request);
        }
        
        public bool Delete_Responsibilities(string Responsibilities_Key) {
            Delete_Responsibilities inValue = new Delete_Responsibilities();
            inValue.Responsibilities_Key = Responsibilities_Key;
            Delete_Responsibilities_Result retVal = ((ContactsJalneTro_Port)(this)).Delete_Responsibilities(inValue);
            return retVal.Delete_Responsibilities_Result1;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro")]
    public enum Type {
        
        /// <remarks/>
        Company,
        
        /// <remarks/>
        Person,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro")]
    public enum ContactsJalneTro_Fields {
        
        /// <remarks/>
        Type,
        
        /// <remarks/>
        Salesperson_Code,
        
        /// <remarks/>
        Salutation_Code,
        
        /// <remarks/>
        Language_Code,
        
        /// <remarks/>
        Exclude_from_Segment,
        
        /// <remarks/>
        Organizational_Level_Code,
        
        /// <remarks/>
        No,
        
        /// <remarks/>
        Name,
        
        /// <remarks/>
        Name_2,
        
        /// <remarks/>
        Address,
        
        /// <remarks/>
        Address_2,
        
        /// <remarks/>
        Post_Code,
        
        /// <remarks/>
        City,
        
        /// <remarks/>
        Country_Region_Code,
        
        /// <remarks/>
        First_Name,
        
        /// <remarks/>
        Middle_Name,
        
        /// <remarks/>
        Surname,
        
        /// <remarks/>
        Phone_No,
        
        /// <remarks/>
        Mobile_Phone_No,
        
        /// <remarks/>
        Fax_No,
        
        /// <remarks/>
        E_Mail,
        
        /// <remarks/>
        Home_Page,
        
        /// <remarks/>
        Currency_Code,
        
        /// <remarks/>
        Territory_Code,
        
        /// <remarks/>
        VAT_Registration_No,
    }
}
