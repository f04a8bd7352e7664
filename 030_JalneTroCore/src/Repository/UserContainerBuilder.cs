/*
 * Builds UserContainer objects from a ProxyDataSet's tables: it loads a stored user with its
 * fields, creates a blank user, or copies one under fresh ids. Field data is gathered first, then
 * CreateFields merges the user's own fields with template fields owned by Guid.Empty and fills
 * each document language from the default one. Create wraps every resulting field with its blobs
 * in a FieldContainer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalneTro.Core.JalneTroService;
using JalneTro.Shared;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Helper;

namespace JalneTro.Core.Repository
{
	internal class UserContainerBuilder : ContainerBuilder
	{
		/// <summary>
		/// The set handed to the base initialiser, containing only FieldPartOfEnum.User.
		/// </summary>
		private static readonly HashSet<FieldPartOfEnum> s_fieldsToInclude = new HashSet<FieldPartOfEnum>
		{
			FieldPartOfEnum.User
		};

		public static UserContainer Create(ProxyDataSet proxyDataSet, Guid id)
		{
            InitFieldDataAndDefaultLanguage(new Guid[] { id }, proxyDataSet.Blobs, proxyDataSet.FieldDefinitions, proxyDataSet.Languages, proxyDataSet.Fields, out var data, out var defaultLanguage);
            User user = proxyDataSet.User.Get(id);
            // An id missing from the User table yields null rather than an empty container.
            if (user == null)
            {
                return null;
            }
            return Create(data, user, defaultLanguage);
		}

        public static void InitFieldDataAndDefaultLanguage(Guid[] fieldOwners, Repository.DataTable.ProxyDataTable<Blob, Guid> blobs, Repository.DataTable.ProxyDataTable<FieldDefinition, Guid> fieldDefinitions, Repository.DataTable.ProxyDataTable<Language, Guid> languages, Repository.DataTable.ProxyDataTable<Field, Guid> fields, out FieldData data, out int defaultDocumentLanguage)
        {
            // Blobs are attached here because the base overload receives no blob table.
            data = new FieldData { Blobs = blobs };
            InitFieldDataAndDefaultLanguage(fieldOwners, s_fieldsToInclude, fieldDefinitions, languages, fields, data, out defaultDocumentLanguage);
        }


        internal static UserContainer Create(FieldData userData, User user, int defaultLanguage)
		{
			IEnumerable<Field> fields = CreateFields(userData, user, defaultLanguage);
			Field.InjectFieldDefinitionData(fields, userData.FieldDefinitions);
			List<FieldContainer> values = fields.Select(delegate(Field x)
			{
				Blob blob = null;
				if (x.BlobId.HasValue)
				{
					blob = userData.Blobs.Get(x.BlobId.Value);
					// The field's own blob is cloned, and a missing blob stays null; the inherited
					// blob is passed as Get returns it.
					blob = blob?.Clone();
				}
				Blob inheritBlob = (!x.InheritedBlobId.HasValue) ? null : userData.Blobs.Get(x.InheritedBlobId.Value);
				x.ValidateValidFrom(false);
				return new FieldContainer(x, blob, inheritBlob);
			}).ToList();
			return new UserContainer
			{
				User = user,
				Fields = values
			};
		}

		/// <summary>
		/// When the user has fields in the default language, each of them is cloned into every
		/// other document language lacking that FieldDefinitionId. Example: default 1033, languages
		/// 1033 and 1031, user fields A and B in 1033 and A in 1031; B is cloned into 1031, A is
		/// skipped.
		/// </summary>
		internal static IEnumerable<Field> CreateFields(FieldData data, User user, int defaultLanguage)
		{
			List<Field> customerFields = data.Fields.Get("OwnerId", user.Id).ToList();
			// Built once, so clones added below never change which definitions count as present.
			ILookup<int, Field> languageClients = customerFields.ToLookup((Field x) => x.LCID);
			if (languageClients.Contains(defaultLanguage))
			{
				foreach (int documentLanguage in from x in data.DocumentLanguages.Where((Language x) => x.LCID != defaultLanguage)
				select x.LCID)
				{
					IEnumerator<Field> enumerator2 = languageClients[defaultLanguage].GetEnumerator();
					try
					{
						while (enumerator2.MoveNext())
						{
							Field field = enumerator2.Current;
							if (languageClients.Contains(documentLanguage) && !languageClients[documentLanguage].All((Field x) => x.FieldDefinitionId != field.FieldDefinitionId))
							{
								continue;
							}
							Field clonedField = CloneField(field);
							clonedField.LCID = documentLanguage;
							customerFields.Add(clonedField);
						}
					}
					finally
					{
						if (enumerator2 != null)
						{
							enumerator2.Dispose();
						}
					}
				}
			}
			// Template fields are re-owned by this user at level 1 before being cloned in.
			List<Field> profileFields = GetDefaultFields(data).ToList();
			profileFields.ForEach(delegate(Field x)
			{
				x.OwnerId = user.Id;
				x.Owner = user.Title;
				x.Level = 1;
			});
			foreach (Field parentField in profileFields)
			{
				// A template missing for that definition and language is added as a clone; an
				// existing default-language field inherits from it instead, and other languages
				// are linked below.
				Field targetField = customerFields.FirstOrDefault((Field x) => x.FieldDefinitionId == parentField.FieldDefinitionId && x.LCID == parentField.LCID);
				if (targetField == null)
				{
					Field clonedField2 = CloneField(parentField);
					customerFields.Add(clonedField2);
				}
				else if (targetField.LCID == defaultLanguage)
				{
					SetInheritProperties(targetField, parentField);
				}
			}
			// ToDictionary throws on two default-language fields with one FieldDefinitionId, and
			// the indexer below throws if a non-default field has no default-language counterpart.
			Dictionary<Guid, Field> defaultLanguageField = customerFields.Where((Field x) => x.LCID == defaultLanguage).ToDictionary((Field x) => x.FieldDefinitionId);
			foreach (Field customerField in customerFields.Where((Field x) => x.LCID != defaultLanguage))
			{
				Field parentField2 = defaultLanguageField[customerField.FieldDefinitionId];
				SetInheritProperties(customerField, parentField2);
			}
			return customerFields;
		}

		/// <summary>
		/// Returns null for null input; otherwise a clone re-keyed so it can be saved as a separate
		/// user.
		/// </summary>
		public static UserContainer Copy(UserContainer user)
		{
			if (user == null)
			{
				return null;
			}
			UserContainer copiedCustomer = user.Clone();
			copiedCustomer.User.SID = null;
			Guid newUserId = Guid.NewGuid();
			copiedCustomer.User.Id = newUserId;
			copiedCustomer.Fields.ForEach(delegate(FieldContainer x)
			{
				x.Field.Id = Guid.NewGuid();
				x.Field.OwnerId = newUserId;
				if (x.Blob != null)
				{
					// One new id goes on both the field and its blob, keeping them linked.
					x.Field.BlobId = Guid.NewGuid();
					x.Blob.Id = x.Field.BlobId.Value;
				}
				// Only non-inherited fields are marked for saving.
				if (!x.Field.Inherited)
				{
					x.Field.Command = SyncCommandEnum.Save;
				}
			});
			copiedCustomer.User.Title += "*";
			return copiedCustomer;
		}

		public static UserContainer Init(ProxyDataSet proxyDataSet)
		{
            // No owners are passed and the default language is discarded, as a blank user needs
            // only template fields.
            InitFieldDataAndDefaultLanguage(new Guid[0], proxyDataSet.Blobs, proxyDataSet.FieldDefinitions, proxyDataSet.Languages, proxyDataSet.Fields, out var data, out _);
            return CreateEmpty(data);
		}

		internal static UserContainer CreateEmpty(FieldData userData)
		{
			Guid newId = Guid.NewGuid();
			List<FieldContainer> values = (from x in GetDefaultFields(userData)
			select new FieldContainer(x)).ToList();
			values.ForEach(delegate(FieldContainer x)
			{
				x.Field.Id = Guid.NewGuid();
				x.Field.ValidFrom = Field.DefaultValidFromDateTime;
			});
            // Each new user gets a distinct SID with the oouser- prefix.
            string SID = "oouser-" + Guid.NewGuid().ToString();
            return new UserContainer
			{
				User = new User
				{
					Id = newId,
					Permissions = new List<PermissionsEnum>(),
                    SID = SID
				},
				Fields = values
			};
		}

		private static IEnumerable<Field> GetDefaultFields(FieldData data)
		{
			// Fields owned by Guid.Empty act as the template set for every user.
			List<Field> fields = ObjectMapper.MapManyFrom(data.Fields.Get("OwnerId", Guid.Empty)).ToList();
			fields.ForEach(delegate(Field x)
			{
				x.ValidFrom = Field.DefaultValidFromDateTime;
			});
			Field.InjectFieldDefinitionData(fields, data.FieldDefinitions);
			return fields;
		}

	}
}
