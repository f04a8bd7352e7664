/*
 * Base for the data objects the service exchanges. It holds an Id and RowVersion, serialized under
 * DataContract and as MessagePack keys 0 and 1, and keeps unknown contract members in
 * ExtensionData. Every property setter goes through RaisePropertyChanged, so PropertyChanged fires
 * only when the stored value really changes.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using MessagePack;
using JalneTro.Core.Repository.DataTable;

namespace JalneTro.Core.JalneTroService
{
    [DataContract]
    [MessagePackObject]
    public abstract class BaseProxyObject:IProxyDataObject<Guid>, INotifyPropertyChanged, IExtensibleDataObject
    {
        private Guid _id;
        private ulong _rowVersion;
        private ExtensionDataObject _extensionData;

        /// <summary>
        /// MessagePack keys 0 and 1 are taken here, so derived classes must number their own keys
        /// from 2 upward.
        /// </summary>
        [DataMember]
        [Key(0)]
        public Guid Id
        {
            get { return _id; }
            set { RaisePropertyChanged(ref _id,value); }
        }

        [DataMember]
        [Key(1)]
        public ulong RowVersion
        {
            get { return _rowVersion; }
            set { RaisePropertyChanged(ref _rowVersion,value); }
        }

        [IgnoreDataMember]
        [System.Xml.Serialization.XmlIgnore]
        public ExtensionDataObject ExtensionData
        {
            get { return _extensionData; }
            set { RaisePropertyChanged(ref _extensionData,value); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged<T>(ref T backingField, T value, [CallerMemberName] string propertyName = "")
        {
            var changed = false;
            // A null field takes the new value without calling Equals. It counts as a change only
            // when the new value is non-null, so setting null over null raises nothing.
            if (backingField == null)
            {
                backingField = value;
                changed = value != null;
            }            
            else if (!backingField.Equals(value))
            {
                backingField = value;
                changed = true;
            }


            if (changed)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        
    }
}
