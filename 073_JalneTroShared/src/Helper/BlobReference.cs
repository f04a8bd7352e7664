/*
 * Wraps a byte array for serialization. The public field is excluded from every serializer, while
 * the Content property carries the bytes for DataContract and MessagePack (key 0) but is also
 * excluded from XmlSerializer.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using MessagePack;

namespace JalneTro.Shared.Helper
{
    /// <summary>
    /// Holds binary content
    /// </summary>
    [Serializable]
    [DataContract]
    [MessagePackObject(false)]
    public class BlobReference
    {
        [XmlIgnore]
        [IgnoreMember]
        public byte[] content;

        public virtual bool HasContent()
        {
            // False for both a null and a zero-length array.
            return content != null && content.GetLongLength(0) > 0L;
        }

        [DataMember]
        [XmlIgnore]
        [Key(0)]
        public virtual byte[] Content
        {
            get => content;
            set => content = value;
        }
    }
}
