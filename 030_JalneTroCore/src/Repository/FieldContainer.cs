using System;
using System.Collections.Generic;
using System.Linq;
using JalneTro.Core.JalneTroService;
using JalneTro.Shared.Enum;
using Field = JalneTro.Core.JalneTroService.Field;

namespace JalneTro.Core.Repository
{
	/// <summary>
	/// Combines a Field with the appropriate Blob (and optional inherited Blob).
	/// </summary>
	public class FieldContainer
	{
		public FieldContainer()
		{
		}

		public FieldContainer(Field field)
		{
			Field = field;
		}

		public FieldContainer(Field field, Blob blob, Blob inheritedBlob)
		{
			Field = field;
			Blob = blob;
			InheritedBlob = inheritedBlob;
		}

		#region Properties

		/// <summary>
		/// A Field.
		/// </summary>
		public Field Field { get; set; }

		/// <summary>
		/// A Blob. May be null.
		/// </summary>
		public Blob Blob { get; set; }

		/// <summary>
		/// A Blob which holds the inherited value. May be null.
		/// </summary>
		public Blob InheritedBlob { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// Gets the FieldContainer
		/// </summary>
		/// <param name="client">A OrganizationWebServiceClient.</param>
		/// <param name="id">The id of the Organization or OrganizationUnit for which the fields are to be returned.</param>
		/// <param name="partOf">The kind of entity the fields belong to.</param>
		/// <returns>The list of FieldContainers</returns>
		public static List<FieldContainer> GetFieldContainer(OrganizationWebServiceClient client, Guid id, FieldPartOfEnum partOf)
		{
			// Issues one GetBlob call per field, plus a second call when the inherited blob
			// differs, so service traffic grows with the number of fields.
			return client.GetFields(partOf, id).Select(field =>
			{
				var blob = GetActualBlob(client, field.BlobId);
				// With no inherited id InheritedBlob is null; with one equal to the field's own blob id, the
				// already fetched Blob is reused, so both properties then refer to the same object.
				var inheritedBlob = field.InheritedBlobId != null && field.BlobId != field.InheritedBlobId
					? GetActualBlob(client, field.InheritedBlobId)
					: field.InheritedBlobId != null ? blob : null;

				return new FieldContainer
				{
					Field = field,
					Blob = blob,
					InheritedBlob = inheritedBlob
				};
			}).ToList();
		}

		/// <summary>
		/// Returns the Blob of the given blobId
		/// </summary>
		/// <param name="client">The Client.</param>
		/// <param name="blobId">The blobId.</param>
		/// <returns>The Blob or null if input was null.</returns>
		private static Blob GetActualBlob(OrganizationWebServiceClient client = null, Guid? blobId = null)
		{
			// A null id yields null without contacting the service.
			if(blobId == null)
			{
				return null;
			}
			Guid id = blobId.Value;
			return client.GetBlob(id);
		}

		/// <summary>
		/// Creates a deep copy of the <see cref="FieldContainer"/> object.
		/// </summary>
		public FieldContainer Clone()
		{
			// Blob and InheritedBlob are cloned separately, so one instance shared by both becomes
			// two independent copies.
			return new FieldContainer
			{
				Field = Field.Clone(),
				Blob = Blob?.Clone(),
				InheritedBlob = InheritedBlob?.Clone()
			};
		}

		/// <summary>
		/// Returns a string that represents the current field object.
		/// </summary>
		public override string ToString()
		{
			return Field.ToString();
		}

		#endregion
	}
}
