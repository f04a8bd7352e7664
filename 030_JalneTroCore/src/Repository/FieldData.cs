using System;
using System.Collections.Generic;
using System.Linq;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository.DataTable;

namespace JalneTro.Core.Repository
{
    /// <summary>
    /// What the container builders read: the field definitions and fields of the owners being
    /// built (and the defaults, owner Guid.Empty), the document languages and the blobs.
    /// </summary>
    internal class FieldData
    {
        public ProxyDataTable<Blob, Guid> Blobs { get; set; }

        public IDictionary<Guid, FieldDefinition> FieldDefinitions { get; set; } = new Dictionary<Guid, FieldDefinition>();

        public IEnumerable<Language> DocumentLanguages { get; set; } = Enumerable.Empty<Language>();

        public FieldsByOwner Fields { get; set; } = new FieldsByOwner(Enumerable.Empty<Field>());

        /// <summary>
        /// The loaded fields, looked up by the owner index.
        /// </summary>
        internal class FieldsByOwner
        {
            private readonly ILookup<Guid, Field> _fields;

            public FieldsByOwner(IEnumerable<Field> fields)
            {
                _fields = fields.ToLookup(x => x.OwnerId);
            }

            /// <summary>
            /// The fields of one owner; "OwnerId" is the only index.
            /// </summary>
            public IEnumerable<Field> Get(string indexName, Guid ownerId)
            {
                if (indexName != nameof(Field.OwnerId))
                {
                    throw new ArgumentException($"Fields have no index '{indexName}'.", nameof(indexName));
                }
                return _fields[ownerId];
            }
        }
    }
}
