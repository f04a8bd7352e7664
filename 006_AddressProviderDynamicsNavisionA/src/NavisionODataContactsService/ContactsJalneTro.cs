namespace AddressProvider.DynamicsNavisionAddressProvider.NavisionODataContactsService
{
    /// <summary>
    /// There are no comments for NAV.ContactsJalneTro in the schema. The search parameters name its properties
    /// as configured, so every property of the schema is here.
    /// </summary>
    public class ContactsJalneTro
    {
        public string No { get; set; }
        public string Type { get; set; }
        public string Salesperson_Code { get; set; }
        public string Salutation_Code { get; set; }
        public string Language_Code { get; set; }
        public bool? Exclude_from_Segment { get; set; }
        public string Organizational_Level_Code { get; set; }
        public string Name { get; set; }
        public string Name_2 { get; set; }
        public string Address { get; set; }
        public string Address_2 { get; set; }
        public string Post_Code { get; set; }
        public string City { get; set; }
        public string Country_Region_Code { get; set; }
        public string First_Name { get; set; }
        public string Middle_Name { get; set; }
        public string Surname { get; set; }
        public string Search_Name { get; set; }
        public string Phone_No { get; set; }
        public string Mobile_Phone_No { get; set; }
        public string Fax_No { get; set; }
        public string E_Mail { get; set; }
        public string Home_Page { get; set; }
        public string Currency_Code { get; set; }
        public string Territory_Code { get; set; }
        public string VAT_Registration_No { get; set; }
        public string ETag { get; set; }
    }

    /// <summary>There are no comments for NAV.ContactsJalneTroMailing_List in the schema.</summary>
    public class ContactsJalneTroMailing_List
    {
    }

    /// <summary>There are no comments for NAV.ContactsJalneTroBusiness_Relations in the schema.</summary>
    public class ContactsJalneTroBusiness_Relations
    {
    }

    /// <summary>There are no comments for NAV.ContactsJalneTroIndustry_Groups in the schema.</summary>
    public class ContactsJalneTroIndustry_Groups
    {
    }

    /// <summary>There are no comments for NAV.ContactsJalneTroResponsibilities in the schema.</summary>
    public class ContactsJalneTroResponsibilities
    {
    }

    /// <summary>There are no comments for NAV.Company in the schema.</summary>
    public class Company
    {
    }
}
