using System;
using System.Collections.Generic;
using System.Linq;
using CubicOrange.Windows.Forms.ActiveDirectory;
using Microsoft.Practices.ServiceLocation;
using JalneTro.Core.Repository;
using JalneTro.Core.Repository.DataTable;
using JalneTro.Shared.Enum;

namespace JalneTro.Core.JalneTroService
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="OrganizationUnit", Namespace="http://www.jalnetro.com/rp/v1")]
    [global::MessagePack.MessagePackObjectAttribute(false)]
    [System.SerializableAttribute()]
    public class OrganizationUnit : System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged, JalneTro.Core.Repository.DataTable.IProxyDataObject<System.Guid> {
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<System.Guid> ChildIdsField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CreatedField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid IdField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ModifiedField;

        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.Guid> ParentIdField;

        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<OrganizationUnitPermission> PermissionsField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private ulong RowVersionField;
        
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
        public System.Collections.Generic.List<System.Guid> ChildIds {
            get {
                return this.ChildIdsField;
            }
            set {
                if ((object.ReferenceEquals(this.ChildIdsField, value) != true)) {
                    this.ChildIdsField = value;
                    this.RaisePropertyChanged("ChildIds");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::MessagePack.KeyAttribute(1)]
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
        public System.Nullable<System.Guid> ParentId {
            get {
                return this.ParentIdField;
            }
            set {
                if ((this.ParentIdField.Equals(value) != true)) {
                    this.ParentIdField = value;
                    this.RaisePropertyChanged("ParentId");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::MessagePack.KeyAttribute(5)]
        public System.Collections.Generic.List<OrganizationUnitPermission> Permissions {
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
        [global::MessagePack.KeyAttribute(6)]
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
        [global::MessagePack.KeyAttribute(7)]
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

        public OrganizationUnit Clone()
        {
            var clone = (OrganizationUnit)MemberwiseClone();
            clone.Permissions = Permissions?.Select(x => x.Clone()).ToList();
            clone.ChildIds = ChildIds?.ToList();

            return clone;
        }

        [global::MessagePack.IgnoreMemberAttribute()]
        public string Path { get; set; }

        private IEnumerable<OrganizationUnitPermission> GetCurrentUserPermission()
        {
            var repository = ServiceLocator.Current.GetInstance<IRepositoryProxy>();
            var allSIDs = repository.CurrentUserSIDs.ToHashSet();

            return (Permissions ?? Enumerable.Empty<OrganizationUnitPermission>()).Where(p => allSIDs.Contains(p.Account.SID));
        }
        
        public bool CanCurrentUseThis()
        {
            return GetCurrentUserPermission().Any();
        }

        public string GetHumanReadableSharedDescription()
        {
            if (!CanCurrentUseThis())
                return Resources.OrganizationUnitNotShared;

            return Resources.OrganizationUnitShared;
        }
    }
}
