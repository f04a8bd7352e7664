using System;
using System.Collections.Generic;
using System.Linq;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository.DataTable;
using JalneTro.Shared.Enum;

namespace JalneTro.Core.Repository
{
    /// <summary>
    /// What the user, organization unit and profile container builders share: loading the field
    /// data and linking a field to the parent field it inherits from.
    /// </summary>
    internal abstract class ContainerBuilder
    {
        /// <summary>
        /// Fills data with the definitions of the included parts, the fields of the owners and the
        /// defaults (owner Guid.Empty) of those definitions, and the document languages. The
        /// default document language is 0 when none is marked.
        /// </summary>
        public static void InitFieldDataAndDefaultLanguage(IEnumerable<Guid> ownerIds,
                                                           HashSet<FieldPartOfEnum> fieldsToInclude,
                                                           ProxyDataTable<FieldDefinition, Guid> fieldDefinitions,
                                                           ProxyDataTable<Language, Guid> languages,
                                                           ProxyDataTable<Field, Guid> fields,
                                                           FieldData data,
                                                           out int defaultDocumentLanguage)
        {
            data.FieldDefinitions = fieldDefinitions.Where(x => fieldsToInclude.Contains(x.PartOf)).ToDictionary(x => x.Id);

            var owners = new HashSet<Guid>(ownerIds) { Guid.Empty };
            data.Fields = new FieldData.FieldsByOwner(owners.SelectMany(id => fields.GetViaIndex(nameof(Field.OwnerId), id))
                                                            .Where(x => data.FieldDefinitions.ContainsKey(x.FieldDefinitionId)));

            var documentLanguages = languages.Where(x => x.IsDocumentLanguage).OrderBy(x => x.Sort).ToList();
            data.DocumentLanguages = documentLanguages;
            defaultDocumentLanguage = documentLanguages.FirstOrDefault(x => x.IsDefaultDocumentLanguage)?.LCID ?? 0;
        }

        /// <summary>
        /// A new field that inherits everything from field: own id, no own value, the same owner,
        /// language and definition.
        /// </summary>
        public static Field CloneField(Field field)
        {
            var clone = field.Clone();
            clone.Id = Guid.NewGuid();
            clone.RowVersion = 0;
            SetInheritProperties(clone, field);
            clone.Inherited = true;
            clone.Text = null;
            clone.Checked = false;
            clone.BlobId = null;
            return clone;
        }

        /// <summary>
        /// Like CloneField, for a field container; the clone belongs to ownerId under ownerName and
        /// keeps the blobs of the source to show.
        /// </summary>
        public static FieldContainer CloneField(FieldContainer fieldContainer, Guid ownerId, string ownerName)
        {
            var field = CloneField(fieldContainer.Field);
            field.OwnerId = ownerId;
            field.Owner = ownerName;
            return new FieldContainer(field, null, fieldContainer.Blob ?? fieldContainer.InheritedBlob);
        }

        /// <summary>
        /// Takes what field would show without own value from parentField: its value (own or
        /// inherited), owner and language, and its lock.
        /// </summary>
        public static void SetInheritProperties(Field field, Field parentField)
        {
            field.InheritedText = parentField.Inherited ? parentField.InheritedText : parentField.Text;
            field.InheritedChecked = parentField.Inherited ? parentField.InheritedChecked : parentField.Checked;
            field.InheritedBlobId = parentField.Inherited ? parentField.InheritedBlobId : parentField.BlobId ?? parentField.InheritedBlobId;
            field.InheritedOwnerId = parentField.Inherited ? parentField.InheritedOwnerId : parentField.OwnerId;
            field.InheritedLCID = parentField.LCID;
            field.Locked = field.Locked || parentField.Locked;
        }
    }

    internal static class DateVersionExtensions
    {
        /// <summary>
        /// The latest date that is not in the future; default(DateTime) when every date is.
        /// </summary>
        public static DateTime MostRecentlyReachedDate(this IEnumerable<DateTime> dates)
        {
            var now = DateTime.Now;
            return dates.Where(x => x <= now).DefaultIfEmpty(default(DateTime)).Max();
        }
    }
}
