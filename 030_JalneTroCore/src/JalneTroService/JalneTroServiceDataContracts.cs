/*
 * Declares the data contracts exchanged with the service. Each one is serializable both by the
 * data contract serializer, through DataMember, and by MessagePack, through integer Key indexes.
 * Classes derived from BaseProxyObject route every setter through RaisePropertyChanged(ref field,
 * value, name), which lives in the base class. The classes here never use keys 0 and 1, and
 * SortableBaseProxyObject takes key 2 for Sort, so its subclasses start at 3. Localization and
 * permission types are plain auto-property classes with no change notification. Interface members
 * are implemented explicitly where the wire type differs from the interface type: permission
 * collections are exposed as IEnumerable<IPermission>, and a string Type is parsed into an enum.
 */
namespace JalneTro.Core.JalneTroService
{
	/// <summary>
	/// Holds a Key, its Value for one LCID, and creator and modifier audit fields; its own keys run
	/// from 2 to 8.
	/// </summary>
	[System.Serializable]
	[global::System.Runtime.Serialization.DataContractAttribute()]
	[global::MessagePack.MessagePackObjectAttribute(false)]
	public class GlobalTranslation : BaseProxyObject, JalneTro.Shared.Repository.IGlobalTranslation
	{
		[global::System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(2)]
		public string CreatedBy
		{
			get { return _createdBy; }
			// The backing field goes by ref, so the base helper both stores the value and raises
			// any notification; bypassing it and assigning _createdBy directly would skip both.
			set { RaisePropertyChanged(ref _createdBy, value, "CreatedBy"); }
		}
		private string _createdBy;

		[global::System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(3)]
		public System.DateTime CreatedOnUtc
		{
			get { return _createdOnUtc; }
			set { RaisePropertyChanged(ref _createdOnUtc, value, "CreatedOnUtc"); }
		}
		private System.DateTime _createdOnUtc;

		[global::System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(4)]
		public string Key
		{
			get { return _key; }
			set { RaisePropertyChanged(ref _key, value, "Key"); }
		}
		private string _key;

		[global::System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(5)]
		public string ModifiedBy
		{
			get { return _modifiedBy; }
			set { RaisePropertyChanged(ref _modifiedBy, value, "ModifiedBy"); }
		}
		private string _modifiedBy;

		[global::System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(6)]
		public System.DateTime ModifiedOnUtc
		{
			get { return _modifiedOnUtc; }
			set { RaisePropertyChanged(ref _modifiedOnUtc, value, "ModifiedOnUtc"); }
		}
		private System.DateTime _modifiedOnUtc;

		[global::System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(7)]
		public string Value
		{
			get { return _value; }
			set { RaisePropertyChanged(ref _value, value, "Value"); }
		}
		private string _value;

		[global::System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(8)]
		public int LCID
		{
			get { return _lCID; }
			set { RaisePropertyChanged(ref _lCID, value, "LCID"); }
		}
		private int _lCID;
	}

	/// <summary>
	/// Its own keys start at 3 because SortableBaseProxyObject already uses key 2 for Sort.
	/// </summary>
	[System.Serializable()]
	[global::System.Runtime.Serialization.DataContractAttribute()]
	[global::MessagePack.MessagePackObjectAttribute(false)]
	public class Snippet : SortableBaseProxyObject, JalneTro.Shared.Repository.ISnippet
	{
		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(3)]
		public System.Guid SnippetGroupId
		{
			get { return _snippetGroupId; }
			set { RaisePropertyChanged(ref _snippetGroupId, value, "SnippetGroupId"); }
		}
		private System.Guid _snippetGroupId;

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(4)]
		public System.Guid SnippetId
		{
			get { return _snippetId; }
			set { RaisePropertyChanged(ref _snippetId, value, "SnippetId"); }
		}
		private System.Guid _snippetId;

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(5)]
		public string CreatedBy
		{
			get { return _createdBy; }
			set { RaisePropertyChanged(ref _createdBy, value, "CreatedBy"); }
		}
		private string _createdBy;

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(6)]
		public System.DateTime CreatedOnUtc
		{
			get { return _createdOnUtc; }
			set { RaisePropertyChanged(ref _createdOnUtc, value, "CreatedOnUtc"); }
		}
		private System.DateTime _createdOnUtc;

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(7)]
		public string ModifiedBy
		{
			get { return _modifiedBy; }
			set { RaisePropertyChanged(ref _modifiedBy, value, "ModifiedBy"); }
		}
		private string _modifiedBy;

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(8)]
		public System.DateTime ModifiedOnUtc
		{
			get { return _modifiedOnUtc; }
			set { RaisePropertyChanged(ref _modifiedOnUtc, value, "ModifiedOnUtc"); }
		}
		private System.DateTime _modifiedOnUtc;

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(9)]
		public bool IsPublished
		{
			get { return _isPublished; }
			set { RaisePropertyChanged(ref _isPublished, value, "IsPublished"); }
		}
		private bool _isPublished;

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(10)]
		public bool IsDraft
		{
			get { return _isDraft; }
			set { RaisePropertyChanged(ref _isDraft, value, "IsDraft"); }
		}
		private bool _isDraft;

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(11)]
		public string AutoTextName
		{
			get { return _autoTextName; }
			set { RaisePropertyChanged(ref _autoTextName, value, "AutoTextName"); }
		}
		private string _autoTextName;

		/// <summary>
		/// Setting a new collection goes through RaisePropertyChanged, but items added to the
		/// existing collection do not pass through this setter.
		/// </summary>
		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(12)]
		public System.Collections.Generic.ICollection<SnippetLocalization> LocalizedText
		{
			get { return _localizedText; }
			set { RaisePropertyChanged(ref _localizedText, value, "LocalizedText"); }
		}
		private System.Collections.Generic.ICollection<SnippetLocalization> _localizedText;

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(13)]
		public System.Collections.Generic.ICollection<SnippetPermission> Permissions
		{
			get { return _permissions; }
			set { RaisePropertyChanged(ref _permissions, value, "Permissions"); }
		}
		private System.Collections.Generic.ICollection<SnippetPermission> _permissions;

		/// <summary>
		/// Derived and excluded from both serializers: an AutoTextName that is null or only spaces
		/// gives false, and any text with a visible character gives true.
		/// </summary>
		[System.Runtime.Serialization.IgnoreDataMember]
		[MessagePack.IgnoreMember]
		public bool IsAutoText
		{
			get { return string.IsNullOrWhiteSpace(AutoTextName) == false; }
		}

		/// <summary>
		/// The explicit ISnippet member returns the same collection object through interface
		/// covariance, since SnippetPermission implements IPermission. A null Permissions therefore
		/// comes back as null.
		/// </summary>
		[System.Runtime.Serialization.IgnoreDataMember]
		[MessagePack.IgnoreMember]
		System.Collections.Generic.IEnumerable<JalneTro.Shared.Repository.IPermission> JalneTro.Shared.Repository.ISnippet.Permissions
		{
			get { return this.Permissions; }
		}
	}

	/// <summary>
	/// Uses plain auto-properties, unlike the other BaseProxyObject classes here, so its own
	/// members raise no property notifications. KnownType registers BlobReference with the data
	/// contract serializer.
	/// </summary>
	[System.Serializable()]
	[global::System.Runtime.Serialization.DataContractAttribute()]
	[global::System.Runtime.Serialization.KnownTypeAttribute(typeof(JalneTro.Shared.Helper.BlobReference))]
	[global::MessagePack.MessagePackObjectAttribute(false)]
	public class SnippetData : BaseProxyObject, JalneTro.Shared.Repository.ISnippetData
	{
		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(2)]
		public System.Guid SnippetId { get; set; }

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(3)]
		public int LCID { get; set; }

		/// <summary>
		/// The initializer runs only when the object is built with new. The data contract
		/// serializer creates objects without running initializers, so a deserialized instance
		/// holds only what the message carried.
		/// </summary>
		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(5)]
		public JalneTro.Shared.Helper.BlobReference Blob { get; set; } = new JalneTro.Shared.Helper.BlobReference();

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(8)]
		public JalneTro.Shared.Helper.BlobReference PreviewBlob { get; set; } = new JalneTro.Shared.Helper.BlobReference();

		/// <summary>
		/// Key numbers do not follow declaration order (Blob 5, Type 4, PreviewBlob 8). MessagePack
		/// uses the numbers, not the order, so renumbering one breaks existing serialized data.
		/// </summary>
		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(4)]
		public string Type { get; set; }

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(6)]
		public string BlobEncoding { get; set; }

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(7)]
		public string BlobContentType { get; set; }

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(9)]
		public string PreviewBlobEncoding { get; set; }

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(10)]
		public string PreviewBlobContentType { get; set; }

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(11)]
		public string CreatedBy { get; set; }

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(12)]
		public System.DateTime CreatedOnUtc { get; set; }

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(13)]
		public string ModifiedBy { get; set; }

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(14)]
		public System.DateTime ModifiedOnUtc { get; set; }

		[System.Runtime.Serialization.IgnoreDataMember]
		JalneTro.Shared.Enum.SnippetType JalneTro.Shared.Repository.ISnippetData.Type
		{
			// Enum.Parse matches a member name case-sensitively or accepts a numeric string. A
			// Type that names no SnippetType member throws ArgumentException, and a null Type
			// throws ArgumentNullException.
			get { return (JalneTro.Shared.Enum.SnippetType)System.Enum.Parse(typeof(JalneTro.Shared.Enum.SnippetType), this.Type); }
		}

		/// <summary>
		/// Completes synchronously with the bytes already held in Blob.Content and does no loading;
		/// a null Blob throws NullReferenceException when called.
		/// </summary>
		public System.Threading.Tasks.Task<byte[]> GetBlobBinaryDataAsync()
		{
			return System.Threading.Tasks.Task.FromResult(Blob.Content);
		}
	}

	[System.Serializable()]
	[global::System.Runtime.Serialization.DataContractAttribute()]
	[global::MessagePack.MessagePackObjectAttribute(false)]
	public class SnippetGroup : SortableBaseProxyObject, JalneTro.Shared.Repository.ISnippetGroup
	{
		/// <summary>
		/// Keys are declared out of order here too (ParentId 3, Usage 4, LocalizedText 5,
		/// Permissions 6); the numbers, not the layout, define the MessagePack format.
		/// </summary>
		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(3)]
		public System.Nullable<System.Guid> ParentId
		{
			get { return _parentId; }
			set { RaisePropertyChanged(ref _parentId, value, "ParentId"); }
		}
		private System.Nullable<System.Guid> _parentId;

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(6)]
		public System.Collections.Generic.ICollection<SnippetGroupPermission> Permissions
		{
			get { return _permissions; }
			set { RaisePropertyChanged(ref _permissions, value, "Permissions"); }
		}
		private System.Collections.Generic.ICollection<SnippetGroupPermission> _permissions;

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(5)]
		public System.Collections.Generic.ICollection<SnippetGroupLocalization> LocalizedText
		{
			get { return _localizedText; }
			set { RaisePropertyChanged(ref _localizedText, value, "LocalizedText"); }
		}
		private System.Collections.Generic.ICollection<SnippetGroupLocalization> _localizedText;

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(4)]
		public string Usage
		{
			get { return _usage; }
			set { RaisePropertyChanged(ref _usage, value, "Usage"); }
		}
		private string _usage;

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(7)]
		public string CreatedBy
		{
			get { return _createdBy; }
			set { RaisePropertyChanged(ref _createdBy, value, "CreatedBy"); }
		}
		private string _createdBy;

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(8)]
		public System.DateTime CreatedOnUtc
		{
			get { return _createdOnUtc; }
			set { RaisePropertyChanged(ref _createdOnUtc, value, "CreatedOnUtc"); }
		}
		private System.DateTime _createdOnUtc;

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(9)]
		public string ModifiedBy
		{
			get { return _modifiedBy; }
			set { RaisePropertyChanged(ref _modifiedBy, value, "ModifiedBy"); }
		}
		private string _modifiedBy;

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(10)]
		public System.DateTime ModifiedOnUtc
		{
			get { return _modifiedOnUtc; }
			set { RaisePropertyChanged(ref _modifiedOnUtc, value, "ModifiedOnUtc"); }
		}
		private System.DateTime _modifiedOnUtc;

		/// <summary>
		/// Same explicit pattern as in Snippet: the typed collection is returned as
		/// IEnumerable&lt;IPermission&gt; without copying, so null stays null.
		/// </summary>
		[System.Runtime.Serialization.IgnoreDataMember]
		[MessagePack.IgnoreMember]
		System.Collections.Generic.IEnumerable<JalneTro.Shared.Repository.IPermission> JalneTro.Shared.Repository.ISnippetGroup.Permissions
		{
			get { return this.Permissions; }
		}
	}

	/// <summary>
	/// A plain DTO holding one LCID's name and description. ExtensionData is excluded from both
	/// serializers and keeps members the data contract serializer did not recognise, so they
	/// survive a round trip.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	[global::MessagePack.MessagePackObjectAttribute(false)]
	public class SnippetGroupLocalization : object, System.Runtime.Serialization.IExtensibleDataObject
	{
		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(0)]
		public int Lcid
		{
			get;
			set;
		}

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(1)]
		public string Name
		{
			get;
			set;
		}

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(2)]
		public string Description
		{
			get;
			set;
		}

		[System.Runtime.Serialization.IgnoreDataMember]
		[MessagePack.IgnoreMember]
		public System.Runtime.Serialization.ExtensionDataObject ExtensionData
		{
			get;
			set;
		}
	}

	/// <summary>
	/// Setting a property raises no change notification, so binding code does not see edits made
	/// through these members.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	[global::MessagePack.MessagePackObjectAttribute(false)]
	public class SnippetGroupPermission : object, System.Runtime.Serialization.IExtensibleDataObject, JalneTro.Shared.Repository.IPermission
	{
		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(0)]
		public SecurityAccount Account
		{
			get;
			set;
		}

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(1)]
		public bool HasModifyPermission
		{
			get;
			set;
		}

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(2)]
		public bool HasUsingPermission
		{
			get;
			set;
		}

		[System.Runtime.Serialization.IgnoreDataMember]
		[MessagePack.IgnoreMember]
		public System.Runtime.Serialization.ExtensionDataObject ExtensionData
		{
			get;
			set;
		}

		[System.Runtime.Serialization.IgnoreDataMember]
		[MessagePack.IgnoreMember]
		public string SID
		{
			// Reads through Account, so it throws NullReferenceException when Account is null; it
			// is derived, and so excluded from both serializers.
			get { return this.Account.SID; }
		}
	}

	/// <summary>
	/// Same shape and keys as SnippetGroupLocalization, plus SearchKeywords at key 3.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	[global::MessagePack.MessagePackObjectAttribute(false)]
	public class SnippetLocalization : object, System.Runtime.Serialization.IExtensibleDataObject
	{

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(0)]
		public int Lcid
		{
			get;
			set;
		}

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(1)]
		public string Name
		{
			get;
			set;
		}

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(2)]
		public string Description
		{
			get;
			set;
		}

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(3)]
		public string SearchKeywords
		{
			get;
			set;
		}

		[System.Runtime.Serialization.IgnoreDataMember]
		[MessagePack.IgnoreMember]
		public System.Runtime.Serialization.ExtensionDataObject ExtensionData
		{
			get;
			set;
		}
	}

	/// <summary>
	/// Has the same members and keys as SnippetGroupPermission, so Snippet and SnippetGroup each
	/// carry their own permission type on the wire.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	[global::MessagePack.MessagePackObjectAttribute(false)]
	public class SnippetPermission : object, System.Runtime.Serialization.IExtensibleDataObject, JalneTro.Shared.Repository.IPermission
	{
		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(0)]
		public SecurityAccount Account
		{
			get;
			set;
		}

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(1)]
		public bool HasModifyPermission
		{
			get;
			set;
		}

		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(2)]
		public bool HasUsingPermission
		{
			get;
			set;
		}

		[System.Runtime.Serialization.IgnoreDataMember]
		[MessagePack.IgnoreMember]
		public System.Runtime.Serialization.ExtensionDataObject ExtensionData
		{
			get;
			set;
		}

		[System.Runtime.Serialization.IgnoreDataMember]
		[MessagePack.IgnoreMember]
		public string SID
		{
			// Throws NullReferenceException when Account is null, just as
			// SnippetGroupPermission.SID does.
			get { return this.Account.SID; }
		}
	}

	/// <summary>
	/// Adds Sort at key 2 for Snippet and SnippetGroup. Derived classes must number their own keys
	/// above 2, or MessagePack would map two members to the same index.
	/// </summary>
	[System.Serializable()]
	[global::System.Runtime.Serialization.DataContractAttribute()]
	[global::MessagePack.MessagePackObjectAttribute(false)]
	public abstract class SortableBaseProxyObject : BaseProxyObject, JalneTro.Shared.Repository.ISortableEntity
	{
		[System.Runtime.Serialization.DataMember()]
		[MessagePack.Key(2)]
		public int Sort
		{
			get { return _sort; }
			// Uses the same base helper as the derived setters, so a Sort change follows the same
			// path as any other property change.
			set { RaisePropertyChanged(ref _sort, value, "Sort"); }
		}

		private int _sort;
	}
}
