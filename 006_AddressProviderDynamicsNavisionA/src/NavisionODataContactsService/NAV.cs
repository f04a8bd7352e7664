using System;
using System.Data.Services.Client;
using System.Data.Services.Common;
using System.Linq;
using System.Xml;

namespace AddressProvider.DynamicsNavisionAddressProvider.NavisionODataContactsService
{
    /// <summary>
    /// The class representing the NAV
    /// </summary>
    public class NAV : System.Data.Services.Client.DataServiceContext
    {
        /// <summary>
        /// Constructor to create a new NAV for the given service root.
        /// </summary>
        [System.CodeDom.Compiler.GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public NAV(System.Uri serviceRoot) :
                base(serviceRoot, System.Data.Services.Common.DataServiceProtocolVersion.V3)
        {
            this.ResolveName = new System.Func<System.Type, string>(this.ResolveNameFromType);
            this.ResolveType = new System.Func<string, System.Type>(this.ResolveTypeFromName);
            this.Format.LoadServiceModel = GeneratedEdmModel.GetInstance;
        }

        [System.CodeDom.Compiler.GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private System.Data.Services.Client.DataServiceQuery<ContactsJalneTro> _ContactsJalneTro;
        [System.CodeDom.Compiler.GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private System.Data.Services.Client.DataServiceQuery<ContactsJalneTroMailing_List> _ContactsJalneTroMailing_List;
        [System.CodeDom.Compiler.GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private System.Data.Services.Client.DataServiceQuery<ContactsJalneTroBusiness_Relations> _ContactsJalneTroBusiness_Relations;
        [System.CodeDom.Compiler.GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private System.Data.Services.Client.DataServiceQuery<ContactsJalneTroIndustry_Groups> _ContactsJalneTroIndustry_Groups;
        [System.CodeDom.Compiler.GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private System.Data.Services.Client.DataServiceQuery<ContactsJalneTroResponsibilities> _ContactsJalneTroResponsibilities;
        [System.CodeDom.Compiler.GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private System.Data.Services.Client.DataServiceQuery<Company> _Company;
        /// <summary>
        /// There are no comments for ContactsJalneTro in the schema.
        /// </summary>
        [System.CodeDom.Compiler.GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public System.Data.Services.Client.DataServiceQuery<ContactsJalneTro> ContactsJalneTro
        {
            get
            {
                if ((this._ContactsJalneTro == null))
                {
                    this._ContactsJalneTro = base.CreateQuery<ContactsJalneTro>("ContactsJalneTro");
                }
                return this._ContactsJalneTro;
            }
        }
        /// <summary>
        /// There are no comments for ContactsJalneTroMailing_List in the schema.
        /// </summary>
        [System.CodeDom.Compiler.GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public System.Data.Services.Client.DataServiceQuery<ContactsJalneTroMailing_List> ContactsJalneTroMailing_List
        {
            get
            {
                if ((this._ContactsJalneTroMailing_List == null))
                {
                    this._ContactsJalneTroMailing_List = base.CreateQuery<ContactsJalneTroMailing_List>("ContactsJalneTroMailing_List");
                }
                return this._ContactsJalneTroMailing_List;
            }
        }
        /// <summary>
        /// There are no comments for ContactsJalneTroBusiness_Relations in the schema.
        /// </summary>
        [System.CodeDom.Compiler.GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public System.Data.Services.Client.DataServiceQuery<ContactsJalneTroBusiness_Relations> ContactsJalneTroBusiness_Relations
        {
            get
            {
                if ((this._ContactsJalneTroBusiness_Relations == null))
                {
                    this._ContactsJalneTroBusiness_Relations = base.CreateQuery<ContactsJalneTroBusiness_Relations>("ContactsJalneTroBusiness_Relations");
                }
                return this._ContactsJalneTroBusiness_Relations;
            }
        }
        /// <summary>
        /// There are no comments for ContactsJalneTroIndustry_Groups in the schema.
        /// </summary>
        [System.CodeDom.Compiler.GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public System.Data.Services.Client.DataServiceQuery<ContactsJalneTroIndustry_Groups> ContactsJalneTroIndustry_Groups
        {
            get
            {
                if ((this._ContactsJalneTroIndustry_Groups == null))
                {
                    this._ContactsJalneTroIndustry_Groups = base.CreateQuery<ContactsJalneTroIndustry_Groups>("ContactsJalneTroIndustry_Groups");
                }
                return this._ContactsJalneTroIndustry_Groups;
            }
        }
        /// <summary>
        /// There are no comments for ContactsJalneTroResponsibilities in the schema.
        /// </summary>
        [System.CodeDom.Compiler.GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public System.Data.Services.Client.DataServiceQuery<ContactsJalneTroResponsibilities> ContactsJalneTroResponsibilities
        {
            get
            {
                if ((this._ContactsJalneTroResponsibilities == null))
                {
                    this._ContactsJalneTroResponsibilities = base.CreateQuery<ContactsJalneTroResponsibilities>("ContactsJalneTroResponsibilities");
                }
                return this._ContactsJalneTroResponsibilities;
            }
        }
        /// <summary>
        /// There are no comments for Company in the schema.
        /// </summary>
        [System.CodeDom.Compiler.GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public System.Data.Services.Client.DataServiceQuery<Company> Company
        {
            get
            {
                if ((this._Company == null))
                {
                    this._Company = base.CreateQuery<Company>("Company");
                }
                return this._Company;
            }
        }
        /// <summary>
        /// There are no comments for ContactsJalneTro in the schema.
        /// </summary>
        [System.CodeDom.Compiler.GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public void AddToContactsJalneTro(ContactsJalneTro contactsJalneTro)
        {
            base.AddObject("ContactsJalneTro", contactsJalneTro);
        }
        /// <summary>
        /// There are no comments for ContactsJalneTroMailing_List in the schema.
        /// </summary>
        [System.CodeDom.Compiler.GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public void AddToContactsJalneTroMailing_List(ContactsJalneTroMailing_List contactsJalneTroMailing_List)
        {
            base.AddObject("ContactsJalneTroMailing_List", contactsJalneTroMailing_List);
        }
        /// <summary>
        /// There are no comments for ContactsJalneTroBusiness_Relations in the schema.
        /// </summary>
        [System.CodeDom.Compiler.GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public void AddToContactsJalneTroBusiness_Relations(ContactsJalneTroBusiness_Relations contactsJalneTroBusiness_Relations)
        {
            base.AddObject("ContactsJalneTroBusiness_Relations", contactsJalneTroBusiness_Relations);
        }
        /// <summary>
        /// There are no comments for ContactsJalneTroIndustry_Groups in the schema.
        /// </summary>
        [System.CodeDom.Compiler.GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public void AddToContactsJalneTroIndustry_Groups(ContactsJalneTroIndustry_Groups contactsJalneTroIndustry_Groups)
        {
            base.AddObject("ContactsJalneTroIndustry_Groups", contactsJalneTroIndustry_Groups);
        }
        /// <summary>
        /// There are no comments for ContactsJalneTroResponsibilities in the schema.
        /// </summary>
        [System.CodeDom.Compiler.GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public void AddToContactsJalneTroResponsibilities(ContactsJalneTroResponsibilities contactsJalneTroResponsibilities)
        {
            base.AddObject("ContactsJalneTroResponsibilities", contactsJalneTroResponsibilities);
        }
        /// <summary>
        /// There are no comments for Company in the schema.
        /// </summary>
        [System.CodeDom.Compiler.GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public void AddToCompany(Company company)
        {
            base.AddObject("Company", company);
        }

        #region Private Methods
        #region Client Type Name Resolution

        /// <summary>
        /// Resolves the name of a server data type to a client type.
        /// </summary>
        /// <param name="typeName">A server data type name.</param>
        /// <returns>
        /// A <see cref="T:System.Type"/> instance, or null if the type is not found.
        /// </returns>
        [System.CodeDom.Compiler.GeneratedCode("System.Data.Services.Design", "1.0.0")]
        protected System.Type ResolveTypeFromName(string typeName)
        {
            System.Type resolvedType = this.DefaultResolveType(typeName, "NAV", "AddressProvider.DynamicsNavisionAddressProvider.NavisionODataContactsService");
            if ((resolvedType != null))
            {
                return resolvedType;
            }
            return null;
        }

        /// <summary>
        /// Resolves a type into a server type name that is compatible with the service.
        /// </summary>
        /// <param name="clientType">A client type to resolve.</param>
        /// <returns>
        /// A server type name, or null if the type cannot be resolved.
        /// </returns>
        [System.CodeDom.Compiler.GeneratedCode("System.Data.Services.Design", "1.0.0")]
        protected string ResolveNameFromType(System.Type clientType)
        {
            if (clientType.Namespace.Equals("AddressProvider.DynamicsNavisionAddressProvider.NavisionODataContactsService", System.StringComparison.Ordinal))
            {
                return ("NAV." + clientType.Name);
            }
            return null;
        }
        #endregion

        [System.CodeDom.Compiler.GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private static class GeneratedEdmModel
        {
            #region Metadata

            [System.CodeDom.Compiler.GeneratedCode("System.Data.Services.Design", "1.0.0")]
            private const string ModelPart0 = "<edmx:Edmx Version=\"1.0\" xmlns:edmx=\"http://schemas.microsoft.com/ado/2007/06/edmx\"><edmx:DataServices m:DataServiceVersion=\"1.0\" m:MaxDataServiceVersion=\"3.0\" xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\"><Schema Namespace=\"NAV\" xmlns=\"http://schemas.microsoft.com/ado/2007/05/edm\"><EntityType Name=\"ContactsJalneTro\"><Key><PropertyRef Name=\"No\" /></Key><Property Name=\"No\" Type=\"Edm.String\" Nullable=\"false\" /><Property Name=\"Type\" Type=\"Edm.String\" /><Property Name=\"Salesperson_Code\" Type=\"Edm.String\" /><Property Name=\"Salutation_Code\" Type=\"Edm.String\" /><Property Name=\"Language_Code\" Type=\"Edm.String\" /><Property Name=\"Exclude_from_Segment\" Type=\"Edm.Boolean\" /><Property Name=\"Organizational_Level_Code\" Type=\"Edm.String\" /><Property Name=\"Name\" Type=\"Edm.String\" /><Property Name=\"Name_2\" Type=\"Edm.String\" /><Property Name=\"Address\" Type=\"Edm.String\" /><Property Name=\"Address_2\" Type=\"Edm.String\" /><Property Name=\"Post_Code\" Type=\"Edm.String\" /><Property Name=\"City\" Type=\"Edm.String\" /><Property Name=\"Country_Region_Code\" Type=\"Edm.String\" /><Property Name=\"First_Name\" Type=\"Edm.String\" /><Property Name=\"Middle_Name\" Type=\"Edm.String\" /><Property Name=\"Surname\" Type=\"Edm.String\" /><Property Name=\"Search_Name\" Type=\"Edm.String\" /><Property Name=\"Phone_No\" Type=\"Edm.String\" /><Property Name=\"Mobile_Phone_No\" Type=\"Edm.String\" /><Property Name=\"Fax_No\" Type=\"Edm.String\" /><Property Name=\"E_Mail\" Type=\"Edm.String\" /><Property Name=\"Home_Page\" Type=\"Edm.String\" /><Property Name=\"Currency_Code\" Type=\"Edm.String\" /><Property Name=\"Territory_Code\" Type=\"Edm.String\" /><Property Name=\"VAT_Registration_No\" Type=\"Edm.String\" /><Property Name=\"ETag\" Type=\"Edm.String\" ConcurrencyMode=\"Fixed\" /><NavigationProperty Name=\"ContactsJalneTroMailing_List\" Relationship=\"NAV.ContactsJalneTro_ContactsJalneTroMailing_List\" ToRole=\"ContactsJalneTroMailing_List\" FromRole=\"ContactsJalneTro\" /><NavigationProperty Name=\"ContactsJalneTroBusiness_Relations\" Relationship=\"NAV.ContactsJalneTro_ContactsJalneTroBusiness_Relations\" ToRole=\"ContactsJalneTroBusiness_Relations\" FromRole=\"ContactsJalneTro\" /><NavigationProperty Name=\"ContactsJalneTroIndustry_Groups\" Relationship=\"NAV.ContactsJalneTro_ContactsJalneTroIndustry_Groups\" ToRole=\"ContactsJalneTroIndustry_Groups\" FromRole=\"ContactsJalneTro\" /><NavigationProperty Name=\"ContactsJalneTroResponsibilities\" Relationship=\"NAV.ContactsJalneTro_ContactsJalneTroResponsibilities\" ToRole=\"ContactsJalneTroResponsibilities\" FromRole=\"ContactsJalneTro\" /></EntityType><EntityType Name=\"ContactsJalneTroMailing_List\"><Key><PropertyRef Name=\"Contact_No\" /><PropertyRef Name=\"Mailing_Group_Code\" /></Key><Property Name=\"Contact_No\" Type=\"Edm.String\" Nullable=\"false\" /><Property Name=\"Mailing_Group_Code\" Type=\"Edm.String\" Nullable=\"false\" /><Property Name=\"ETag\" Type=\"Edm.String\" ConcurrencyMode=\"Fixed\" /></EntityType><EntityType Name=\"ContactsJalneTroBusiness_Relations\"><Key><PropertyRef Name=\"Business_Relation_Code\" /><PropertyRef Name=\"Contact_No\" /></Key><Property Name=\"Contact_No\" Type=\"Edm.String\" Nullable=\"false\" /><Property Name=\"Business_Relation_Code\" Type=\"Edm.String\" Nullable=\"false\" /><Property Name=\"No\" Type=\"Edm.String\" /><Property Name=\"ETag\" Type=\"Edm.String\" ConcurrencyMode=\"Fixed\" /></EntityType><EntityType Name=\"ContactsJalneTroIndustry_Groups\"><Key><PropertyRef Name=\"Contact_No\" /><PropertyRef Name=\"Industry_Group_Code\" /></Key><Property Name=\"Contact_No\" Type=\"Edm.String\" Nullable=\"false\" /><Property Name=\"Industry_Group_Code\" Type=\"Edm.String\" Nullable=\"false\" /><Property Name=\"ETag\" Type=\"Edm.String\" ConcurrencyMode=\"Fixed\" /></EntityType><EntityType Name=\"ContactsJalneTroResponsibilities\"><Key><PropertyRef Name=\"Contact_No\" /><PropertyRef Name=\"Job_Responsibility_Code\" /></Key><Property Name=\"Contact_No\" Type=\"Edm.String\" Nullable=\"false\" /><Property Name=\"Job_Responsibility_Code\" Type=\"Edm.String\" Nullable=\"false\" /><Property Name=\"ETag\" Type=\"Edm.String\" ConcurrencyMode=\"Fixed\" /></EntityType><EntityType Name=\"Company\"><Key><PropertyRef Name=\"Name\" /></Key><Property Name=\"Name\" Type=\"Edm.String\" Nullable=\"false\" /><NavigationProperty Name=\"ContactsJalneTro\" Relationship=\"NAV.Company_ContactsJalneTro\" ToRole=\"ContactsJalneTro\" FromRole=\"Company\" /><NavigationProperty Name=\"ContactsJalneTroMailing_List\" Relationship=\"NAV.Company_ContactsJalneTroMailing_List\" ToRole=\"ContactsJalneTroMailing_List\" FromRole=\"Company\" /><NavigationProperty Name=\"ContactsJalneTroBusiness_Relations\" Relationship=\"NAV.Company_ContactsJalneTroBusiness_Relations\" ToRole=\"ContactsJalneTroBusiness_Relations\" FromRole=\"Company\" /><NavigationProperty Name=\"ContactsJalneTroIndustry_Groups\" Relationship=\"NAV.Company_ContactsJalneTroIndustry_Groups\" ToRole=\"ContactsJalneTroIndustry_Groups\" FromRole=\"Company\" /><NavigationProperty Name=\"ContactsJalneTroResponsibilities\" Relationship=\"NAV.Company_ContactsJalneTroResponsibilities\" ToRole=\"ContactsJalneTroResponsibilities\" FromRole=\"Company\" /></EntityType><Association Name=\"ContactsJalneTro_ContactsJalneTroMailing_List\"><End Type=\"NAV.ContactsJalneTroMailing_List\" Role=\"ContactsJalneTroMailing_List\" Multiplicity=\"*\" /><End Type=\"NAV.ContactsJalneTro\" Role=\"ContactsJalneTro\" Multiplicity=\"*\" /></Association><Association Name=\"ContactsJalneTro_ContactsJalneTroBusiness_Relations\"><End Type=\"NAV.ContactsJalneTroBusiness_Relations\" Role=\"ContactsJalneTroBusiness_Relations\" Multiplicity=\"*\" /><End Type=\"NAV.ContactsJalneTro\" Role=\"ContactsJalneTro\" Multiplicity=\"*\" /></Association><Association Name=\"ContactsJalneTro_ContactsJalneTroIndustry_Groups\"><End Type=\"NAV.ContactsJalneTroIndustry_Groups\" Role=\"ContactsJalneTroIndustry_Groups\" Multiplicity=\"*\" /><End Type=\"NAV.ContactsJalneTro\" Role=\"ContactsJalneTro\" Multiplicity=\"*\" /></Association><Association Name=\"ContactsJalneTro_ContactsJalneTroResponsibilities\"><End Type=\"NAV.ContactsJalneTroResponsibilities\" Role=\"ContactsJalneTroResponsibilities\" Multiplicity=\"*\" /><End Type=\"NAV.ContactsJalneTro\" Role=\"ContactsJalneTro\" Multiplicity=\"*\" /></Association><Association Name=\"Company_ContactsJalneTro\"><End Type=\"NAV.ContactsJalneTro\" Role=\"ContactsJalneTro\" Multiplicity=\"*\" /><End Type=\"NAV.Company\" Role=\"Company\" Multiplicity=\"*\" /></Association><Association Name=\"Company_ContactsJalneTroMailing_List\"><End Type=\"NAV.ContactsJalneTroMailing_List\" Role=\"ContactsJalneTroMailing_List\" Multiplicity=\"*\" /><End Type=\"NAV.Company\" Role=\"Company\" Multiplicity=\"*\" /></Association><Association Name=\"Company_ContactsJalneTroBusiness_Relations\"><End Type=\"NAV.ContactsJalneTroBusiness_Relations\" Role=\"ContactsJalneTroBusiness_Relations\" Multiplicity=\"*\" /><End Type=\"NAV.Company\" Role=\"Company\" Multiplicity=\"*\" /></Association><Association Name=\"Company_ContactsJalneTroIndustry_Groups\"><End Type=\"NAV.ContactsJalneTroIndustry_Groups\" Role=\"ContactsJalneTroIndustry_Groups\" Multiplicity=\"*\" /><End Type=\"NAV.Company\" Role=\"Company\" Multiplicity=\"*\" /></Association><Association Name=\"Company_ContactsJalneTroResponsibilities\"><End Type=\"NAV.ContactsJalneTroResponsibilities\" Role=\"ContactsJalneTroResponsibilities\" Multiplicity=\"*\" /><End Type=\"NAV.Company\" Role=\"Company\" Multiplicity=\"*\" /></Association><EntityContainer Name=\"NAV\" m:IsDefaultEntityContainer=\"true\"><EntitySet Name=\"ContactsJalneTro\" EntityType=\"NAV.ContactsJalneTro\" /><EntitySet Name=\"ContactsJalneTroMailing_List\" EntityType=\"NAV";
            [System.CodeDom.Compiler.GeneratedCode("System.Data.Services.Design", "1.0.0")]
            private const string ModelPart1 = ".ContactsJalneTroMailing_List\" /><EntitySet Name=\"ContactsJalneTroBusiness_Relations\" EntityType=\"NAV.ContactsJalneTroBusiness_Relations\" /><EntitySet Name=\"ContactsJalneTroIndustry_Groups\" EntityType=\"NAV.ContactsJalneTroIndustry_Groups\" /><EntitySet Name=\"ContactsJalneTroResponsibilities\" EntityType=\"NAV.ContactsJalneTroResponsibilities\" /><EntitySet Name=\"Company\" EntityType=\"NAV.Company\" /><AssociationSet Name=\"ContactsJalneTro_ContactsJalneTroMailing_List_ContactsJalneTroMailing_List\" Association=\"NAV.ContactsJalneTro_ContactsJalneTroMailing_List\"><End Role=\"ContactsJalneTro\" EntitySet=\"ContactsJalneTro\" /><End Role=\"ContactsJalneTroMailing_List\" EntitySet=\"ContactsJalneTroMailing_List\" /></AssociationSet><AssociationSet Name=\"ContactsJalneTro_ContactsJalneTroBusiness_Relations_ContactsJalneTroBusiness_Relations\" Association=\"NAV.ContactsJalneTro_ContactsJalneTroBusiness_Relations\"><End Role=\"ContactsJalneTro\" EntitySet=\"ContactsJalneTro\" /><End Role=\"ContactsJalneTroBusiness_Relations\" EntitySet=\"ContactsJalneTroBusiness_Relations\" /></AssociationSet><AssociationSet Name=\"ContactsJalneTro_ContactsJalneTroIndustry_Groups_ContactsJalneTroIndustry_Groups\" Association=\"NAV.ContactsJalneTro_ContactsJalneTroIndustry_Groups\"><End Role=\"ContactsJalneTro\" EntitySet=\"ContactsJalneTro\" /><End Role=\"ContactsJalneTroIndustry_Groups\" EntitySet=\"ContactsJalneTroIndustry_Groups\" /></AssociationSet><AssociationSet Name=\"ContactsJalneTro_ContactsJalneTroResponsibilities_ContactsJalneTroResponsibilities\" Association=\"NAV.ContactsJalneTro_ContactsJalneTroResponsibilities\"><End Role=\"ContactsJalneTro\" EntitySet=\"ContactsJalneTro\" /><End Role=\"ContactsJalneTroResponsibilities\" EntitySet=\"ContactsJalneTroResponsibilities\" /></AssociationSet><AssociationSet Name=\"Company_ContactsJalneTro_ContactsJalneTro\" Association=\"NAV.Company_ContactsJalneTro\"><End Role=\"Company\" EntitySet=\"Company\" /><End Role=\"ContactsJalneTro\" EntitySet=\"ContactsJalneTro\" /></AssociationSet><AssociationSet Name=\"Company_ContactsJalneTroMailing_List_ContactsJalneTroMailing_List\" Association=\"NAV.Company_ContactsJalneTroMailing_List\"><End Role=\"Company\" EntitySet=\"Company\" /><End Role=\"ContactsJalneTroMailing_List\" EntitySet=\"ContactsJalneTroMailing_List\" /></AssociationSet><AssociationSet Name=\"Company_ContactsJalneTroBusiness_Relations_ContactsJalneTroBusiness_Relations\" Association=\"NAV.Company_ContactsJalneTroBusiness_Relations\"><End Role=\"Company\" EntitySet=\"Company\" /><End Role=\"ContactsJalneTroBusiness_Relations\" EntitySet=\"ContactsJalneTroBusiness_Relations\" /></AssociationSet><AssociationSet Name=\"Company_ContactsJalneTroIndustry_Groups_ContactsJalneTroIndustry_Groups\" Association=\"NAV.Company_ContactsJalneTroIndustry_Groups\"><End Role=\"Company\" EntitySet=\"Company\" /><End Role=\"ContactsJalneTroIndustry_Groups\" EntitySet=\"ContactsJalneTroIndustry_Groups\" /></AssociationSet><AssociationSet Name=\"Company_ContactsJalneTroResponsibilities_ContactsJalneTroResponsibilities\" Association=\"NAV.Company_ContactsJalneTroResponsibilities\"><End Role=\"Company\" EntitySet=\"Company\" /><End Role=\"ContactsJalneTroResponsibilities\" EntitySet=\"ContactsJalneTroResponsibilities\" /></AssociationSet></EntityContainer></Schema></edmx:DataServices></edmx:Edmx>";

            [System.CodeDom.Compiler.GeneratedCode("System.Data.Services.Design", "1.0.0")]
            private static string GetConcatenatedEdmxString()
            {
                return string.Concat(ModelPart0, ModelPart1);
            }

            [System.CodeDom.Compiler.GeneratedCode("System.Data.Services.Design", "1.0.0")]
            private static Microsoft.Data.Edm.IEdmModel ParsedModel = LoadModelFromString();

            [System.CodeDom.Compiler.GeneratedCode("System.Data.Services.Design", "1.0.0")]
            public static Microsoft.Data.Edm.IEdmModel GetInstance()
            {
                return ParsedModel;
            }

            /// <summary>
            /// Read the model from the string and return it
            /// </summary>
            /// <returns>An instance of the model.</returns>
            [System.CodeDom.Compiler.GeneratedCode("System.Data.Services.Design", "1.0.0")]
            private static Microsoft.Data.Edm.IEdmModel LoadModelFromString()
            {
                string edmxToParse = GetConcatenatedEdmxString();
                using (System.Xml.XmlReader reader = CreateXmlReader(edmxToParse))
                {
                    return Microsoft.Data.Edm.Csdl.EdmxReader.Parse(reader);
                }
            }

            /// <summary>
            /// Create an XmlReader for the string
            /// </summary>
            /// <returns>An instance of XmlReader.</returns>
            [System.CodeDom.Compiler.GeneratedCode("System.Data.Services.Design", "1.0.0")]
            private static System.Xml.XmlReader CreateXmlReader(string edmxToParse)
            {
                return System.Xml.XmlReader.Create(new System.IO.StringReader(edmxToParse));
            }
            #endregion
        }
        #endregion
    }
}
