using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using MessagePack;
using JalneTro.DocumentEngine.Pipeline.Infrastructure.MimeType;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Helper;

namespace JalneTro.Core.JalneTroService
{
    /// <summary>
    /// The value of one field definition for one owner (user, organization unit or profile) in one
    /// language. A field without own value inherits the parent's, which the Inherited* members
    /// carry. FieldId, FieldType and the layout members come from the definition.
    /// </summary>
    [DataContract]
    [MessagePackObject]
    [Serializable]
    public class Field : BaseProxyObject
    {
        /// <summary>
        /// ValidFrom of fields that have no dated version.
        /// </summary>
        public static readonly DateTime DefaultValidFromDateTime = new DateTime(2000, 1, 1);

        public Field()
        {
        }

        /// <summary>
        /// A new, empty field of the definition for the owner and language.
        /// </summary>
        public Field(FieldDefinition fieldDefinition, Guid ownerId, int lcid)
        {
            Id = Guid.NewGuid();
            FieldDefinitionId = fieldDefinition.Id;
            OwnerId = ownerId;
            LCID = lcid;
            ValidFrom = DefaultValidFromDateTime;
            InjectFieldDefinitionData(fieldDefinition);
        }

        [DataMember] [Key(2)] public Guid FieldDefinitionId { get; set; }
        [DataMember] [Key(3)] public Guid OwnerId { get; set; }
        [DataMember] [Key(4)] public int LCID { get; set; }
        [DataMember] [Key(5)] public string Text { get; set; }
        [DataMember] [Key(6)] public bool Checked { get; set; }
        [DataMember] [Key(7)] public Guid? BlobId { get; set; }
        [DataMember] [Key(8)] public DateTime ValidFrom { get; set; }
        [DataMember] [Key(9)] public bool Locked { get; set; }
        [DataMember] [Key(10)] public SyncCommandEnum Command { get; set; }

        [IgnoreDataMember] [Key(11)] public string FieldId { get; set; }
        [IgnoreDataMember] [Key(12)] public FieldTypeEnum FieldType { get; set; }
        [IgnoreDataMember] [Key(13)] public ImageTypeEnum ImageType { get; set; }
        [IgnoreDataMember] [Key(14)] public FieldPartOfEnum PartOf { get; set; }
        [IgnoreDataMember] [Key(15)] public int Column { get; set; }
        [IgnoreDataMember] [Key(16)] public int Row { get; set; }
        [IgnoreDataMember] [Key(17)] public int Sort { get; set; }
        [IgnoreDataMember] [Key(18)] public string Owner { get; set; }
        [IgnoreDataMember] [Key(19)] public int Level { get; set; }
        [IgnoreDataMember] [Key(20)] public bool Inherited { get; set; }
        [IgnoreDataMember] [Key(21)] public string InheritedText { get; set; }
        [IgnoreDataMember] [Key(22)] public bool InheritedChecked { get; set; }
        [IgnoreDataMember] [Key(23)] public Guid? InheritedBlobId { get; set; }
        [IgnoreDataMember] [Key(24)] public int InheritedLCID { get; set; }
        [IgnoreDataMember] [Key(25)] public Guid InheritedOwnerId { get; set; }
        [IgnoreDataMember] [Key(26)] public bool IsScheduled { get; set; }

        public Field Clone()
        {
            return (Field)MemberwiseClone();
        }

        /// <summary>
        /// A field without a date, and every profile field (profiles have no dated versions), gets
        /// DefaultValidFromDateTime.
        /// </summary>
        public void ValidateValidFrom(bool isProfileField)
        {
            if (isProfileField || ValidFrom == default(DateTime))
            {
                ValidFrom = DefaultValidFromDateTime;
            }
        }

        /// <summary>
        /// Copies FieldId, type and layout of each field's definition onto it; fields whose
        /// definition is not given stay as they are.
        /// </summary>
        public static void InjectFieldDefinitionData(IEnumerable<Field> fields, IDictionary<Guid, FieldDefinition> fieldDefinitions)
        {
            foreach (var field in fields)
            {
                if (fieldDefinitions.TryGetValue(field.FieldDefinitionId, out var fieldDefinition))
                {
                    field.InjectFieldDefinitionData(fieldDefinition);
                }
            }
        }

        private void InjectFieldDefinitionData(FieldDefinition fieldDefinition)
        {
            FieldId = fieldDefinition.FieldId;
            FieldType = fieldDefinition.FieldType;
            ImageType = fieldDefinition.ImageType;
            PartOf = fieldDefinition.PartOf;
            Column = fieldDefinition.Column;
            Row = fieldDefinition.Row;
            Sort = fieldDefinition.Sort;
        }

        public override string ToString()
        {
            return $"{FieldId} ({LCID}): {Text}";
        }
    }

    [DataContract]
    [MessagePackObject]
    [Serializable]
    public class FieldDefinition : BaseProxyObject
    {
        [DataMember] [Key(2)] public string FieldId { get; set; }
        [DataMember] [Key(3)] public FieldTypeEnum FieldType { get; set; }
        [DataMember] [Key(4)] public ImageTypeEnum ImageType { get; set; }
        [DataMember] [Key(5)] public FieldPartOfEnum PartOf { get; set; }
        [DataMember] [Key(6)] public int Column { get; set; }
        [DataMember] [Key(7)] public int Row { get; set; }
        [DataMember] [Key(8)] public int Sort { get; set; }
        [DataMember] [Key(9)] public bool Active { get; set; }
        [DataMember] [Key(10)] public Dictionary<int, string> Title { get; set; } = new Dictionary<int, string>();
        [DataMember] [Key(11)] public Dictionary<int, string> Group { get; set; } = new Dictionary<int, string>();
        [DataMember] [Key(12)] public FieldTextLengthEnum FieldTextLength { get; set; }
        [DataMember] [Key(13)] public bool Multiline { get; set; }

        /// <summary>
        /// The claim type whose value the field takes over from the user's claims.
        /// </summary>
        [DataMember] [Key(14)] public string ExternalReference { get; set; }
    }

    /// <summary>
    /// Binary content of a field (an image) with its content type and encoding.
    /// </summary>
    [DataContract]
    [MessagePackObject]
    [Serializable]
    public class Blob : BaseProxyObject
    {
        [DataMember] [Key(2)] public string ContentType { get; set; }
        [DataMember] [Key(3)] public string Encoding { get; set; }

        [IgnoreDataMember]
        [XmlIgnore]
        [Key(4)]
        public BlobReference BRef { get; set; } = new BlobReference();

        [DataMember]
        [IgnoreMember]
        public byte[] Content
        {
            get { return BRef?.Content; }
            set
            {
                if (BRef == null)
                {
                    BRef = new BlobReference();
                }
                BRef.Content = value;
            }
        }

        /// <summary>
        /// A copy with its own content array.
        /// </summary>
        public Blob Clone()
        {
            var clone = (Blob)MemberwiseClone();
            clone.BRef = new BlobReference { Content = (byte[])Content?.Clone() };
            return clone;
        }

        public bool HasContent()
        {
            return Content != null && Content.Length > 0;
        }

        /// <summary>
        /// The content as image; null without content.
        /// </summary>
        public Image GetImage()
        {
            var content = Content;
            if (content == null || content.Length == 0)
            {
                return null;
            }
            using (var stream = new MemoryStream(content))
            {
                // The image is copied so it does not depend on the stream after this method.
                using (var image = Image.FromStream(stream))
                {
                    return new Bitmap(image);
                }
            }
        }

        /// <summary>
        /// Stores the image in its own format.
        /// </summary>
        public void SetImage(Image image)
        {
            using (var stream = new MemoryStream())
            {
                image.Save(stream, image.RawFormat);
                SetImage(stream.ToArray());
            }
        }

        /// <summary>
        /// Stores the bytes as content, with the MIME type their magic bytes show.
        /// </summary>
        public void SetImage(byte[] content)
        {
            Content = content;
            ContentType = MimeTypeDetector.Detect(content)?.MimeType;
        }
    }
}
