/*
 * A key/value configuration record with created and modified audit fields, serialized by
 * DataContract and MessagePack. Each setter goes through the base RaisePropertyChanged, so
 * listeners hear only real changes. MessagePack keys continue at 2, after the base Id and
 * RowVersion.
 */
using System;
using System.Runtime.Serialization;
using MessagePack;
using JalneTro.Shared.Repository;

namespace JalneTro.Core.JalneTroService
{
    [DataContract]
    [MessagePackObject]
    [Serializable]
    public class GlobalConfiguration: BaseProxyObject, IGlobalConfiguration
    {
        private string _createdBy;
        private DateTime _createdOnUtc;
        private string _key;
        private string _modifiedBy;
        private DateTime _modifiedOnUtc;
        private string _value;

        /// <summary>
        /// Key numbers are MessagePack wire positions, so renumbering or reusing one breaks data
        /// written with the old layout.
        /// </summary>
        [DataMember]
        [Key(2)]
        public string CreatedBy
        {
            get { return _createdBy; }
            set { RaisePropertyChanged(ref _createdBy,value); }
        }

        [DataMember]
        [Key(3)]
        public DateTime CreatedOnUtc
        {
            // DateTime is a struct, so the base helper never takes its null branch here and always
            // compares with Equals.
            get { return _createdOnUtc; }
            set { RaisePropertyChanged(ref _createdOnUtc,value); }
        }

        [DataMember]
        [Key(4)]
        public string Key
        {
            get { return _key; }
            set { RaisePropertyChanged(ref _key,value); }
        }

        [DataMember]
        [Key(5)]
        public string ModifiedBy
        {
            get { return _modifiedBy; }
            set { RaisePropertyChanged(ref _modifiedBy, value); }
        }

        [DataMember]
        [Key(6)]
        public DateTime ModifiedOnUtc
        {
            get { return _modifiedOnUtc; }
            set { RaisePropertyChanged(ref _modifiedOnUtc, value); }
        }

        [DataMember]
        [Key(7)]
        public string Value
        {
            get { return _value; }
            set { RaisePropertyChanged(ref _value,value); }
        }
    }
}
