namespace AddressProvider.DynamicsNavisionAddressProvider.NavisionContactsService {
    
    /// <remarks>The page's record; the tree reads none of its fields.</remarks>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro")]
    public partial class ContactsJalneTro {
    }
    
    /// <remarks>A field filter of ReadMultiple; the tree sets none of its fields.</remarks>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro")]
    public partial class ContactsJalneTro_Filter {
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="Read", WrapperNamespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", IsWrapped=true)]
    public partial class Read {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", Order=0)]
        public string No;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="Read_Result", WrapperNamespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", IsWrapped=true)]
    public partial class Read_Result {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", Order=0)]
        public ContactsJalneTro ContactsJalneTro;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReadByRecId", WrapperNamespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", IsWrapped=true)]
    public partial class ReadByRecId {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", Order=0)]
        public string recId;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReadByRecId_Result", WrapperNamespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", IsWrapped=true)]
    public partial class ReadByRecId_Result {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", Order=0)]
        public ContactsJalneTro ContactsJalneTro;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReadMultiple", WrapperNamespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", IsWrapped=true)]
    public partial class ReadMultiple {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", Order=0)]
        public ContactsJalneTro_Filter[] filter;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", Order=1)]
        public string bookmarkKey;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", Order=2)]
        public int setSize;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReadMultiple_Result", WrapperNamespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", IsWrapped=true)]
    public partial class ReadMultiple_Result {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", Name="ReadMultiple_Result", Order=0)]
        public ContactsJalneTro[] ReadMultiple_Result1;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="IsUpdated", WrapperNamespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", IsWrapped=true)]
    public partial class IsUpdated {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", Order=0)]
        public string Key;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="IsUpdated_Result", WrapperNamespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", IsWrapped=true)]
    public partial class IsUpdated_Result {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", Name="IsUpdated_Result", Order=0)]
        public bool IsUpdated_Result1;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRecIdFromKey", WrapperNamespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", IsWrapped=true)]
    public partial class GetRecIdFromKey {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", Order=0)]
        public string Key;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRecIdFromKey_Result", WrapperNamespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", IsWrapped=true)]
    public partial class GetRecIdFromKey_Result {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", Name="GetRecIdFromKey_Result", Order=0)]
        public string GetRecIdFromKey_Result1;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="Delete_Mailing_List", WrapperNamespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", IsWrapped=true)]
    public partial class Delete_Mailing_List {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", Order=0)]
        public string Mailing_List_Key;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="Delete_Mailing_List_Result", WrapperNamespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", IsWrapped=true)]
    public partial class Delete_Mailing_List_Result {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", Name="Delete_Mailing_List_Result", Order=0)]
        public bool Delete_Mailing_List_Result1;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="Delete_Business_Relations", WrapperNamespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", IsWrapped=true)]
    public partial class Delete_Business_Relations {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", Order=0)]
        public string Business_Relations_Key;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="Delete_Business_Relations_Result", WrapperNamespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", IsWrapped=true)]
    public partial class Delete_Business_Relations_Result {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", Name="Delete_Business_Relations_Result", Order=0)]
        public bool Delete_Business_Relations_Result1;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="Delete_Industry_Groups", WrapperNamespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", IsWrapped=true)]
    public partial class Delete_Industry_Groups {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", Order=0)]
        public string Industry_Groups_Key;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="Delete_Industry_Groups_Result", WrapperNamespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", IsWrapped=true)]
    public partial class Delete_Industry_Groups_Result {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", Name="Delete_Industry_Groups_Result", Order=0)]
        public bool Delete_Industry_Groups_Result1;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="Delete_Responsibilities", WrapperNamespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", IsWrapped=true)]
    public partial class Delete_Responsibilities {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", Order=0)]
        public string Responsibilities_Key;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="Delete_Responsibilities_Result", WrapperNamespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", IsWrapped=true)]
    public partial class Delete_Responsibilities_Result {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:microsoft-dynamics-schemas/page/contactsjalnetro", Name="Delete_Responsibilities_Result", Order=0)]
        public bool Delete_Responsibilities_Result1;
    }
}
