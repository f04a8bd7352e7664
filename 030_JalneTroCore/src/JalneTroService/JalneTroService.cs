using System;
using System.ComponentModel;
using System.Runtime.Serialization;


namespace JalneTro.Core.JalneTroService
{
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="OrganizationUnitPermission", Namespace="http://www.jalnetro.com/rp/v1")]
    [MessagePack.MessagePackObjectAttribute()]
    [global::System.Serializable()]
    public class OrganizationUnitPermission : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private JalneTro.Core.JalneTroService.SecurityAccount AccountField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool HasModifyPermissionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool HasUsingPermissionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsOrganizationAdminField;
        
        public OrganizationUnitPermission Clone() {
            var clone = (OrganizationUnitPermission)this.MemberwiseClone();
            clone.Account = this.Account?.Clone();
            return clone;
        }
        
        [System.ComponentModel.BrowsableAttribute(false)]
        [MessagePack.IgnoreMemberAttribute()]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        [MessagePack.KeyAttribute(0)]
        public JalneTro.Core.JalneTroService.SecurityAccount Account {
            get {
                return this.AccountField;
            }
            set {
                if ((object.ReferenceEquals(this.AccountField, value) != true)) {
                    this.AccountField = value;
                    this.RaisePropertyChanged("Account");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        [MessagePack.KeyAttribute(1)]
        public bool HasModifyPermission {
            get {
                return this.HasModifyPermissionField;
            }
            set {
                if ((this.HasModifyPermissionField.Equals(value) != true)) {
                    this.HasModifyPermissionField = value;
                    this.RaisePropertyChanged("HasModifyPermission");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        [MessagePack.KeyAttribute(2)]
        public bool HasUsingPermission {
            get {
                return this.HasUsingPermissionField;
            }
            set {
                if ((this.HasUsingPermissionField.Equals(value) != true)) {
                    this.HasUsingPermissionField = value;
                    this.RaisePropertyChanged("HasUsingPermission");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        [MessagePack.KeyAttribute(3)]
        public bool IsOrganizationAdmin {
            get {
                return this.IsOrganizationAdminField;
            }
            set {
                if ((this.IsOrganizationAdminField.Equals(value) != true)) {
                    this.IsOrganizationAdminField = value;
                    this.RaisePropertyChanged("IsOrganizationAdmin");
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
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SecurityAccount", Namespace="http://www.jalnetro.com/rp/v1")]
    [MessagePack.MessagePackObjectAttribute()]
    [global::System.Serializable()]
    public class SecurityAccount : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private JalneTro.Shared.Enum.AccountTypeEnum AccountTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid IdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LoginNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SIDField;
        
        public SecurityAccount Clone() {
            return (SecurityAccount)this.MemberwiseClone();
        }
        
        [System.ComponentModel.BrowsableAttribute(false)]
        [MessagePack.IgnoreMemberAttribute()]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        [MessagePack.KeyAttribute(0)]
        public JalneTro.Shared.Enum.AccountTypeEnum AccountType {
            get {
                return this.AccountTypeField;
            }
            set {
                if ((this.AccountTypeField.Equals(value) != true)) {
                    this.AccountTypeField = value;
                    this.RaisePropertyChanged("AccountType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        [MessagePack.KeyAttribute(1)]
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
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        [MessagePack.KeyAttribute(2)]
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
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        [MessagePack.KeyAttribute(3)]
        public string Name {
            get {
                return this.NameField;
            }
            set {
                if ((object.ReferenceEquals(this.NameField, value) != true)) {
                    this.NameField = value;
                    this.RaisePropertyChanged("Name");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        [MessagePack.KeyAttribute(4)]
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
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="TagItem", Namespace="http://www.jalnetro.com/rp/v1")]
    [MessagePack.MessagePackObjectAttribute()]
    [global::System.Serializable()]
    public class TagItem : object, JalneTro.Core.Repository.DataTable.IProxyDataObject<System.Guid>, System.ComponentModel.INotifyPropertyChanged, JalneTro.Shared.Repository.ITagItem, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ColorField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DescriptionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid IdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private ulong RowVersionField;
        
        [System.ComponentModel.BrowsableAttribute(false)]
        [MessagePack.IgnoreMemberAttribute()]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        [MessagePack.KeyAttribute(0)]
        public string Color {
            get {
                return this.ColorField;
            }
            set {
                if ((object.ReferenceEquals(this.ColorField, value) != true)) {
                    this.ColorField = value;
                    this.RaisePropertyChanged("Color");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        [MessagePack.KeyAttribute(1)]
        public string Description {
            get {
                return this.DescriptionField;
            }
            set {
                if ((object.ReferenceEquals(this.DescriptionField, value) != true)) {
                    this.DescriptionField = value;
                    this.RaisePropertyChanged("Description");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        [MessagePack.KeyAttribute(2)]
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
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        [MessagePack.KeyAttribute(3)]
        public string Name {
            get {
                return this.NameField;
            }
            set {
                if ((object.ReferenceEquals(this.NameField, value) != true)) {
                    this.NameField = value;
                    this.RaisePropertyChanged("Name");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        [MessagePack.KeyAttribute(4)]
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
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
