using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JalneTro.Core.Repository;
using JalneTro.Core.Repository.DataTable;
using JalneTro.Shared.Enum;

namespace JalneTro.Core.JalneTroService
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="User", Namespace="http://www.jalnetro.com/rp/v1")]
    [Serializable]
    [global::MessagePack.MessagePackObjectAttribute(false)]
    public class User : System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged, JalneTro.Core.Repository.DataTable.IProxyDataObject<System.Guid> {
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CreatedField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<string> GroupSidsField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid IdField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsPrimaryField;

        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsUserApprovedField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LoginNameField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ModifiedField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.Guid> OuIdField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<PermissionsEnum> PermissionsField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<RoleEnum> RolesField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private ulong RowVersionField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SIDField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TitleField;

        [global::System.ComponentModel.BrowsableAttribute(false)]
        [global::MessagePack.IgnoreMemberAttribute()]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::MessagePack.KeyAttribute(0)]
        public string Created {
            get {
                return this.CreatedField;
            }
            set {
                if ((object.ReferenceEquals(this.CreatedField, value) != true)) {
                    this.CreatedField = value;
                    this.RaisePropertyChanged("Created");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::MessagePack.KeyAttribute(1)]
        public System.Collections.Generic.List<string> GroupSids {
            get {
                return this.GroupSidsField;
            }
            set {
                if ((object.ReferenceEquals(this.GroupSidsField, value) != true)) {
                    this.GroupSidsField = value;
                    this.RaisePropertyChanged("GroupSids");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::MessagePack.KeyAttribute(2)]
        public System.Guid Id {
            get {
                return this.IdField;
            }
            set {
                if ((this.IdField.Equals(value) != true)) {
                    this.IdField = value;
                    this.RaisePropertyChanged("Id");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::MessagePack.KeyAttribute(3)]
        public bool IsPrimary {
            get {
                return this.IsPrimaryField;
            }
            set {
                if ((this.IsPrimaryField.Equals(value) != true)) {
                    this.IsPrimaryField = value;
                    this.RaisePropertyChanged("IsPrimary");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::MessagePack.KeyAttribute(4)]
        public bool IsUserApproved {
            get {
                return this.IsUserApprovedField;
            }
            set {
                if ((this.IsUserApprovedField.Equals(value) != true)) {
                    this.IsUserApprovedField = value;
                    this.RaisePropertyChanged("IsUserApproved");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::MessagePack.KeyAttribute(5)]
        public string LoginName {
            get {
                return this.LoginNameField;
            }
            set {
                if ((object.ReferenceEquals(this.LoginNameField, value) != true)) {
                    this.LoginNameField = value;
                    this.RaisePropertyChanged("LoginName");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::MessagePack.KeyAttribute(6)]
        public string Modified {
            get {
                return this.ModifiedField;
            }
            set {
                if ((object.ReferenceEquals(this.ModifiedField, value) != true)) {
                    this.ModifiedField = value;
                    this.RaisePropertyChanged("Modified");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::MessagePack.KeyAttribute(7)]
        public System.Nullable<System.Guid> OuId {
            get {
                return this.OuIdField;
            }
            set {
                if ((this.OuIdField.Equals(value) != true)) {
                    this.OuIdField = value;
                    this.RaisePropertyChanged("OuId");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::MessagePack.KeyAttribute(8)]
        public System.Collections.Generic.List<PermissionsEnum> Permissions {
            get {
                return this.PermissionsField;
            }
            set {
                if ((object.ReferenceEquals(this.PermissionsField, value) != true)) {
                    this.PermissionsField = value;
                    this.RaisePropertyChanged("Permissions");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::MessagePack.KeyAttribute(9)]
        public System.Collections.Generic.List<RoleEnum> Roles {
            get {
                return this.RolesField;
            }
            set {
                if ((object.ReferenceEquals(this.RolesField, value) != true)) {
                    this.RolesField = value;
                    this.RaisePropertyChanged("Roles");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::MessagePack.KeyAttribute(10)]
        public ulong RowVersion {
            get {
                return this.RowVersionField;
            }
            set {
                if ((this.RowVersionField.Equals(value) != true)) {
                    this.RowVersionField = value;
                    this.RaisePropertyChanged("RowVersion");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::MessagePack.KeyAttribute(11)]
        public string SID {
            get {
                return this.SIDField;
            }
            set {
                if ((object.ReferenceEquals(this.SIDField, value) != true)) {
                    this.SIDField = value;
                    this.RaisePropertyChanged("SID");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::MessagePack.KeyAttribute(12)]
        public string Title {
            get {
                return this.TitleField;
            }
            set {
                if ((object.ReferenceEquals(this.TitleField, value) != true)) {
                    this.TitleField = value;
                    this.RaisePropertyChanged("Title");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public User Clone()
        {
            var clone = (User)MemberwiseClone();
            clone.Permissions = new List<PermissionsEnum>();
            if (Permissions != null)
            {
                clone.Permissions.AddRange(Permissions.ToArray());
            }

            return clone;
        }

        public bool IsMemberOf(string oUSid)
        {
            return oUSid != null &&
                   ( oUSid == SID || GroupSids != null && GroupSids.Contains(oUSid) );
        }

        public bool CanAdministrateTemplates(bool checkForCampaignAdminAsWell = false)
        {
            if (checkForCampaignAdminAsWell)
            {
                return IsSysAdmin() || IsTemplateAdmin() || IsCampaignAdmin();
            }
            return IsSysAdmin() || IsTemplateAdmin();
        }

        public bool CanAdministrateSnippets()
        {
            return IsSysAdmin() || IsSnippetAdmin();
        }

        public bool CanAdministrateTemplateGroups()
        {
            return IsSysAdmin() || IsTemplateAdmin();
        }

        public bool CanAdministrateUsers()
        {
            return IsSysAdmin() || IsUserAdmin();
        }

        public bool IsInRole(RoleEnum role)
        {
            return Roles != null && Roles.Contains(role);
        }

        public bool IsSysAdmin()
        {
            return IsInRole(RoleEnum.SysAdmin);
        }

        public bool CanAdministrateOrganizations()
        {
            return IsSysAdmin() || IsOrganisationAdmin();
        }

        public bool IsOrganisationAdmin()
        {
            return IsInRole(RoleEnum.OrganisationAdmin);
        }

        public bool IsUserAdmin()
        {
            return IsInRole(RoleEnum.UserAdmin);
        }

        public bool IsTemplateAdmin()
        {
            return IsInRole(RoleEnum.TemplateAdmin);
        }

        public bool IsDeveloper()
        {
            return IsInRole(RoleEnum.Developer);
        }

        public bool IsSnippetAdmin()
        {
            return IsInRole(RoleEnum.SnippetAdmin);
        }

        public bool IsCampaignAdmin()
        {
            return IsInRole(RoleEnum.CampaignAdmin);
        }
    }
}
