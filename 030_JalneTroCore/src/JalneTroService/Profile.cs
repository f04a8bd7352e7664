using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JalneTro.Core.Repository;
using JalneTro.Core.Repository.DataTable;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Repository;

namespace JalneTro.Core.JalneTroService
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Profile", Namespace="http://www.jalnetro.com/rp/v1")]
    [Serializable]
    [global::MessagePack.MessagePackObjectAttribute(false)]
    public class Profile : System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged, JalneTro.Core.Repository.DataTable.IProxyDataObject<System.Guid>, IProfile {
        public const int MaxSigner = 10;

        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CreatedField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int DefaultsField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid IdField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ModifiedField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.Guid> OrganizationUnitIdField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string OrganizationUnitNameField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<ProfileShare> ProfileSharesField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private ulong RowVersionField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<Signature> SignerField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TitleField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid UserIdField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string UserNameField;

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
        public int Defaults {
            get {
                return this.DefaultsField;
            }
            set {
                if ((this.DefaultsField.Equals(value) != true)) {
                    this.DefaultsField = value;
                    this.RaisePropertyChanged("Defaults");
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
        [global::MessagePack.KeyAttribute(4)]
        public System.Nullable<System.Guid> OrganizationUnitId {
            get {
                return this.OrganizationUnitIdField;
            }
            set {
                if ((this.OrganizationUnitIdField.Equals(value) != true)) {
                    this.OrganizationUnitIdField = value;
                    this.RaisePropertyChanged("OrganizationUnitId");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::MessagePack.KeyAttribute(5)]
        public string OrganizationUnitName {
            get {
                return this.OrganizationUnitNameField;
            }
            set {
                if ((object.ReferenceEquals(this.OrganizationUnitNameField, value) != true)) {
                    this.OrganizationUnitNameField = value;
                    this.RaisePropertyChanged("OrganizationUnitName");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::MessagePack.KeyAttribute(6)]
        public System.Collections.Generic.List<ProfileShare> ProfileShares {
            get {
                return this.ProfileSharesField;
            }
            set {
                if ((object.ReferenceEquals(this.ProfileSharesField, value) != true)) {
                    this.ProfileSharesField = value;
                    this.RaisePropertyChanged("ProfileShares");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::MessagePack.KeyAttribute(7)]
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
        [global::MessagePack.KeyAttribute(8)]
        public System.Collections.Generic.List<Signature> Signer {
            get {
                return this.SignerField;
            }
            set {
                if ((object.ReferenceEquals(this.SignerField, value) != true)) {
                    this.SignerField = value;
                    this.RaisePropertyChanged("Signer");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::MessagePack.KeyAttribute(9)]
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
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::MessagePack.KeyAttribute(10)]
        public System.Guid UserId {
            get {
                return this.UserIdField;
            }
            set {
                if ((this.UserIdField.Equals(value) != true)) {
                    this.UserIdField = value;
                    this.RaisePropertyChanged("UserId");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::MessagePack.KeyAttribute(11)]
        public string UserName {
            get {
                return this.UserNameField;
            }
            set {
                if ((object.ReferenceEquals(this.UserNameField, value) != true)) {
                    this.UserNameField = value;
                    this.RaisePropertyChanged("UserName");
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

        [global::MessagePack.KeyAttribute(12)]
        public int Priority { get; set;  }



        public Profile Clone()
        {
            var clone = (Profile)MemberwiseClone();
            clone.ProfileShares = new List<ProfileShare>();
            if (ProfileShares != null)
            {
                ProfileShares.ForEach(x => clone.ProfileShares.Add(x.Clone()));
            }

            clone.Signer = new List<Signature>();
            if (Signer != null)
            {
                Signer.ForEach(x => clone.Signer.Add(x.Clone()));
            }

            return clone;
        }

        private static bool CurrentUserHasPermission(IEnumerable<ProfileShare> shares, PermissionsEnum permission)
        {
            var repository = ServiceLocator.Current.GetInstance<IRepositoryProxy>();
            return shares != null && shares.Any(permissionDo => permissionDo.Permissions.Exists(x => x == permission) && repository.CurrentUser.IsMemberOf(permissionDo.SID));
        }

        public bool CanUseSharedProfile()
        {
            var repository = ServiceLocator.Current.GetInstance<IRepositoryProxy>();

            return repository.CurrentUserId == UserId || CurrentUserHasPermission(ProfileShares, PermissionsEnum.UseSharedProfile);
        }

        public bool CanUseProfileImageOfSharedProfile()
        {
            var repository = ServiceLocator.Current.GetInstance<IRepositoryProxy>();

            return repository.CurrentUserId == UserId || CurrentUserHasPermission(ProfileShares, PermissionsEnum.UseProfileImageOfSharedProfile);
        }

        public bool CanUseSharedProfileOnBehalfOf()
        {
            return CurrentUserHasPermission(ProfileShares, PermissionsEnum.UseSharedProfileOnBehaveOf);
        }

        public bool CanUseSharedProfileAsAuthor()
        {
            return CurrentUserHasPermission(ProfileShares, PermissionsEnum.UseSharedProfileAsAuthor);
        }

        public bool IsForeignProfile()
        {
            var repository = ServiceLocator.Current.GetInstance<IRepositoryProxy>();
            return repository.CurrentUserId != UserId && (CanUseSharedProfileOnBehalfOf() || CanUseSharedProfileAsAuthor());
        }

        public bool IsDefaultEmailProfile()
        {
            return (Defaults & (int)ProfileDefault.Outlook) > 0;
        }

        public bool IsDefault(ProfileDefault profileDefault)
        {
            return (Defaults & (int)profileDefault) > 0;
        }

        public void SetDefault(ProfileDefault profileDefault)
        {
            Defaults |= (int)profileDefault;
        }

        public void UnsetDefault(ProfileDefault profileDefault)
        {
            Defaults &= ~(int)profileDefault;
        }
    }
}
