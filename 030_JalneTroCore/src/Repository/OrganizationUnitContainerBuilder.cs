/*
 * Assembles organization unit containers whose field sets merge a unit's own field versions with
 * the fields of all its ancestors and with fields whose OwnerId is Guid.Empty, resolving blobs and
 * filling in missing language variants. Every entry point first calls
 * InitFieldDataAndDefaultLanguage, which loads the requested units plus every ancestor into one
 * dictionary. It also fixes the default document language; the Create overloads and CreateFields
 * then read only from that shared data. CreateFields recurses to the root and merges fields back
 * down level by level, memoizing ancestor results in a per-call cache. Init,
 * CreateScheduledVersion and ChangeScheduledDate derive new or re-dated containers from existing
 * ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalneTro.Core.Repository.DataTable;
using JalneTro.Core.JalneTroService;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Helper;

namespace JalneTro.Core.Repository
{
    /// <summary>
    /// Builds organization unit containers together with their inherited fields and blobs.
    /// </summary>
    internal class OrganizationUnitContainerBuilder : ContainerBuilder
    {
        /// <summary>
        /// Field categories passed to the base initialiser; only organization-unit fields are
        /// requested.
        /// </summary>
        private static readonly HashSet<FieldPartOfEnum> s_fieldsToInclude = new HashSet<FieldPartOfEnum>
        {
            FieldPartOfEnum.OrganizationUnit
        };

        /// <summary>
        /// Field data extended with the ancestor-complete unit dictionary that CreateFields and
        /// GetOUPath index by id.
        /// </summary>
        public class OrganizationUnitFieldData : FieldData
        {
            public IDictionary<Guid, OrganizationUnit> OrganizationUnits { get; internal set; }
        }

        /// <summary>
        /// The field data and the field cache are built once and shared by every id. The result is
        /// a deferred Select, so no container is built until the caller enumerates it, and every
        /// enumeration builds new containers while reusing the same cache.
        /// </summary>
        public static IEnumerable<OrganizationUnitContainer> Create(ProxyDataSet proxyDataSet, IEnumerable<Guid> allIds, DateTime? dateOfVersion = null)
        {
            int defaultDocumentLanguage;
            OrganizationUnitFieldData fieldData;
            InitFieldDataAndDefaultLanguage(allIds,
                                   proxyDataSet.Blobs,
                                   proxyDataSet.FieldDefinitions,
                                   proxyDataSet.Languages,
                                   proxyDataSet.Fields,
                                   proxyDataSet.OrganizationUnits,
                                   out fieldData,
                                   out defaultDocumentLanguage);

            var fieldCache = new Dictionary<Guid, List<Field>>();

            return allIds.Select(id => Create(defaultDocumentLanguage, id, dateOfVersion, fieldData, fieldCache));
        }

        public static void InitFieldDataAndDefaultLanguage(IEnumerable<Guid> ids,
                                                           ProxyDataTable<Blob, Guid> blobs,
                                                           ProxyDataTable<FieldDefinition, Guid> fieldDefinitions,
                                                           ProxyDataTable<Language, Guid> languages,
                                                           ProxyDataTable<Field, Guid> fields,
                                                           ProxyDataTable<OrganizationUnit, Guid> organizationUnits,
                                                           out OrganizationUnitFieldData resultFieldData,
                                                           out int defaultDocumentLanguage)
        {
            // The tree holds the requested ids plus all their ancestors, and its keys rather than
            // the bare ids are handed to the base overload below.
            var ouTree = LoadOUTree(ids, organizationUnits);

            resultFieldData = new OrganizationUnitFieldData
            {
                Blobs = blobs,
                OrganizationUnits = ouTree
            };

            InitFieldDataAndDefaultLanguage(ouTree.Keys, s_fieldsToInclude, fieldDefinitions, languages, fields, resultFieldData, out defaultDocumentLanguage);
        }

        /// <summary>
        /// Walks upward breadth-first. Each round loads the pending ids and queues parents not yet
        /// loaded, stopping when a round adds no new parent. Example: ids {C} with C under B and B
        /// under root A loads C, then B, then A, and ends after three rounds. Guid.Empty is
        /// skipped, and duplicates are ignored through the ContainsKey check.
        /// </summary>
        private static IDictionary<Guid, OrganizationUnit> LoadOUTree(IEnumerable<Guid> ids, ProxyDataTable<OrganizationUnit, Guid> organizationUnits)
        {
            var missingOrganisationUnits = new HashSet<Guid>(ids);
            IDictionary<Guid, OrganizationUnit> ouTree = new Dictionary<Guid, OrganizationUnit>();

            while (missingOrganisationUnits.Count > 0)
            {
                var batchOfUnitsToLoad = missingOrganisationUnits.ToArray();
                // Ids are copied out and the set cleared before the loop because parents found in
                // this round are added back to the same set.
                missingOrganisationUnits.Clear();
                foreach (var id in batchOfUnitsToLoad)
                {
                    if (!ouTree.ContainsKey(id) && id != Guid.Empty)
                    {
                        var organizationUnit = organizationUnits.Get(id);
                        ouTree.Add(id, organizationUnit);
                        if (organizationUnit.ParentId != null && !ouTree.ContainsKey(organizationUnit.ParentId.Value))
                        {
                            missingOrganisationUnits.Add(organizationUnit.ParentId.Value);
                        }
                    }
                }
            }

            return ouTree;
        }

        /// <summary>
        /// Guid.Empty yields a placeholder unit. Any other id must be a key of
        /// fieldData.OrganizationUnits, so it must be among the ids the field data was built from
        /// or one of their ancestors; otherwise this throws.
        /// </summary>
        public static OrganizationUnitContainer Create(int defaultDocumentLanguage,
                                                       Guid id,
                                                       DateTime? dateOfVersion,
                                                       OrganizationUnitFieldData fieldData,
                                                       IDictionary<Guid, List<Field>> fieldCache)
        {
            if (id == Guid.Empty)
            {
                return CreateEmpty(fieldData);
            }

            if (fieldData.OrganizationUnits.TryGetValue(id, out var organizationUnit))
            {
                return Create(fieldData, organizationUnit, defaultDocumentLanguage, dateOfVersion, fieldCache);
            }

            throw new InvalidOperationException("Tried to create an OrganizationUnitContainer from an ID under which no OU was found");
        }

        /// <summary>
        /// Builds a unit with a fresh random id, an empty title and path "//", and a single version
        /// dated today. Its fields are the Guid.Empty-owned fields, each flagged as inherited and
        /// paired with its blob and inherited blob when those ids are set.
        /// </summary>
        private static OrganizationUnitContainer CreateEmpty(FieldData data)
        {
            var id = Guid.NewGuid();
            var validFrom = DateTime.Now.Date;

            var fields = GetDefaultFields(data, validFrom).ToList()
                                                        .Select(defaultField => {
                                                            defaultField.Inherited = true;
                                                            var blob = defaultField.BlobId == null ? null : data.Blobs.Get(defaultField.BlobId.Value);
                                                            var inheritedBlob = defaultField.InheritedBlobId == null ? null : data.Blobs.Get(defaultField.InheritedBlobId.Value);
                                                            return new FieldContainer(defaultField, blob, inheritedBlob);
                                                        });
            
            var organisationUnit = new OrganizationUnit
            {
                Id = id,
                Title = "",
                Path = "//",
                ChildIds = new List<Guid>(),
                Permissions = new List<OrganizationUnitPermission>()
            };

            var organizationUnitContainer = new OrganizationUnitContainer(organisationUnit, fields, new[] { validFrom });

            return organizationUnitContainer;
        }

        /// <summary>
        /// Maps the field rows whose OwnerId equals Guid.Empty, stamps every one with the given
        /// validFrom and injects definition data before returning them.
        /// </summary>
        private static IEnumerable<Field> GetDefaultFields(FieldData data, DateTime validFrom)
        {
            var defaultFields = ObjectMapper.MapManyFrom(data.Fields.Get("OwnerId", Guid.Empty)).ToList();
            defaultFields.ForEach(x => x.ValidFrom = validFrom);
            Field.InjectFieldDefinitionData(defaultFields, data.FieldDefinitions);
            return defaultFields;
        }

        /// <summary>
        /// Computes the unit's available versions first, since that step throws on inconsistent or
        /// too many versions before any fields are merged.
        /// </summary>
        private static OrganizationUnitContainer Create(OrganizationUnitFieldData data,
                                         OrganizationUnit organizationUnit,
                                         int defaultLanguage,
                                         DateTime? dateOfVersion,
                                         IDictionary<Guid, List<Field>> fieldCache)
        {
            var allAvailableDateVersions = GetAvailableVersionsAndCheckConsistency(data, organizationUnit.Id);

            // Chosen from the returned version list, which may already include the appended
            // Field.DefaultValidFromDateTime.
            var currentlyValidDate= allAvailableDateVersions.MostRecentlyReachedDate();

            // Overwrites the stored Path on the unit object from the dictionary, so the path
            // reflects the current titles of all ancestors.
            organizationUnit.Path = GetOUPath(data, organizationUnit);

            var fields = CreateFields(data, organizationUnit, defaultLanguage, dateOfVersion, currentlyValidDate, fieldCache);
            Field.InjectFieldDefinitionData(fields, data.FieldDefinitions);

            var fieldsContainer = fields.Select(x =>
            {
                var blob = x.BlobId == null ? null : data.Blobs.Get(x.BlobId.Value);
                var inheritedBlob = x.InheritedBlobId == null ? null : data.Blobs.Get(x.InheritedBlobId.Value);
                x.ValidateValidFrom(false);
                return new FieldContainer(x, blob, inheritedBlob);
                

            }).ToList();

            var organizationUnitContainer = new OrganizationUnitContainer(organizationUnit, fieldsContainer,
                allAvailableDateVersions);

            return organizationUnitContainer;
        }

        /// <summary>
        /// Groups the unit's own fields by ValidFrom and takes the date chosen by
        /// MostRecentlyReachedDate as the current one. Each earlier group is compared with the
        /// current group using Field's equality, and a throw occurs when Except leaves nothing.
        /// </summary>
        private static IEnumerable<DateTime> GetAvailableVersionsAndCheckConsistency(FieldData data, Guid organizationUnitId)
        {
            var allFields = data.Fields.Get("OwnerId", organizationUnitId);

            // check state of fields - get all valid (ValidFrom) dates
            var allFieldsGroupedByValidFrom = allFields.ToLookup(x => x.ValidFrom);
            var foundValidFromDates = allFieldsGroupedByValidFrom.Select(x => x.Key);

            var mostRecentlyReachedDate = foundValidFromDates.MostRecentlyReachedDate();
            {
                var validFromDatesBiggerThanCurrentlyValid = foundValidFromDates.Where(x => x < mostRecentlyReachedDate);

                if (validFromDatesBiggerThanCurrentlyValid.Any())
                {
                    // Dies ist einfach eine Regel, die man nachträglich entdeckt hat. Bisher sind keine Probleme bekannt geworden 
                    var fieldsInLowerValidities = validFromDatesBiggerThanCurrentlyValid.Select(x => allFieldsGroupedByValidFrom[x]);

                    foreach (var fields in fieldsInLowerValidities)
                    {
                        if (!fields.Except(allFieldsGroupedByValidFrom[mostRecentlyReachedDate]).Any())
                        {
                            throw new InvalidOperationException(
                                $"Inconsistent state with organization units: The organization unit {organizationUnitId} has field(s) in an outdated version that are not set in the currently valid version.");
                        }
                    }
                }
            }

            // Keeps the current date and any later ones, so at most the current version plus one
            // scheduled version are accepted. For example, dates {Jan, Mar, Jun} with Mar current
            // keep {Mar, Jun}.
            var availableDateVersions = foundValidFromDates.Where(x => x >= mostRecentlyReachedDate).ToArray();
            if (availableDateVersions.Length > 2)
            {
                throw new InvalidOperationException(
                    $"Currently only 1 or 2 versions of organization units are suppoerted. The organization {organizationUnitId} has {availableDateVersions.Length} versions: {string.Join(", ", availableDateVersions.Select(x => x.ToShortDateString()))}");
            }

            // When no kept date lies before now, for instance only a future version or no own
            // fields at all, Field.DefaultValidFromDateTime is appended.
            if (!availableDateVersions.Any(x => x < DateTime.Now))
            {
                // Es wird sichergestellt, dass Dokumente, die auf diese Organisationseinheit verweisen, diese Organisationseinheit auch ziehen können
                availableDateVersions = availableDateVersions.Concat(new[] {Field.DefaultValidFromDateTime})
                    .ToArray();
            }

            return availableDateVersions;
        }

        /// <summary>
        /// Recurses to the root first and merges downward, so a unit's list contains its own fields
        /// plus clones of every ancestor field it does not override. Level counts upward from the
        /// requested unit: for C under B under root A, C is 0, B is 1 and A is 2, and the
        /// Guid.Empty-owned fields seeded at A get level 2.
        /// </summary>
        internal static List<Field> CreateFields(OrganizationUnitFieldData data,
                                OrganizationUnit organizationUnit,
                                int defaultLanguage,
                                DateTime? requestedDateOfVersion,
                                DateTime currentVersionDateTime,
                                IDictionary<Guid, List<Field>> fieldCache,
                                int level = 0)
        {
            // The cache is keyed by unit id only and is used for ancestor builds (level above 0).
            // A hit returns the list first built for that unit as an ancestor. The returned list
            // is the cached instance itself, not a copy.
            if (fieldCache != null && level > 0 && fieldCache.ContainsKey(organizationUnit.Id))
            {
                return fieldCache[organizationUnit.Id];
            }

            List<Field> fields;

            if (organizationUnit.ParentId != null)
            {
                // Je tiefer wir im Stammbaum wandern, desto allgemeiner solln die Felder
                var organizationUnitParent = data.OrganizationUnits[organizationUnit.ParentId.Value];
                // Ancestors are always built with no requested date and a default current date.
                // That keeps IsScheduled false for them and makes their result independent of the
                // caller's date, which allows caching by unit id alone.
                fields = CreateFields(data, organizationUnitParent, defaultLanguage, null, default(DateTime), fieldCache, level + 1);
            }
            else
            {
                var defaultDate = DateTime.Now;
                var validFrom = defaultDate.Date;
                // At the root the chain is seeded with the Guid.Empty-owned fields dated today and
                // attributed to the root unit, so they are the most general layer.
                fields = GetDefaultFields(data, validFrom).ToList();

                fields.ForEach(x =>
                {
                    x.OwnerId = organizationUnit.Id;
                    x.Owner = organizationUnit.Title;
                    x.Level = level;
                });
            }

            var fieldsOfCurrentOrganizationUnit = data.Fields.Get("OwnerId", organizationUnit.Id);
            var fieldsGroupedByValidFrom = fieldsOfCurrentOrganizationUnit.ToLookup(x => x.ValidFrom);

            List<Field> fieldsToUse;
            DateTime setValidFrom;

            if (fieldsOfCurrentOrganizationUnit.Any())
            {
                if (requestedDateOfVersion.HasValue)
                {
                    var dateValue = requestedDateOfVersion.GetValueOrDefault();
                    setValidFrom = dateValue;

                    
                    // A requested date must match one of the unit's own ValidFrom groups, except
                    // Field.DefaultValidFromDateTime, which is let through and then selects an
                    // empty group when no field carries it.
                    if (!fieldsGroupedByValidFrom.Contains(dateValue) && !(dateValue == Field.DefaultValidFromDateTime))
                    {
                        throw new InvalidOperationException(
                            $"Organization Unit \"{organizationUnit.Title}\" ({organizationUnit.Id}) has no version for {requestedDateOfVersion.ToString()}");
                    }

                    
                    fieldsToUse = fieldsGroupedByValidFrom[dateValue].ToList();
                }
                else
                {
                    var foundValidFromDates = fieldsGroupedByValidFrom.Select(x => x.Key);
                    var maxValidFromFound = foundValidFromDates.MostRecentlyReachedDate();

                    // When the chosen date equals default(DateTime), the unit contributes no own
                    // fields, and inherited clones get Field.DefaultValidFromDateTime.
                    if (maxValidFromFound != default(DateTime))
                    {
                        fieldsToUse = fieldsGroupedByValidFrom[maxValidFromFound].ToList();
                        setValidFrom = maxValidFromFound;
                    }
                    else
                    {
                        fieldsToUse = new List<Field>();
                        setValidFrom = Field.DefaultValidFromDateTime;    
                    }                  
                }
            }
            else
            {
                fieldsToUse = new List<Field>();
                setValidFrom = Field.DefaultValidFromDateTime;
            }

            foreach (var field in fieldsToUse)
            {
                field.Level = level;
                // True only for the top-level call with a requested date that differs from the
                // unit's current version date, because ancestors receive no requested date.
                field.IsScheduled = requestedDateOfVersion is DateTime && currentVersionDateTime != requestedDateOfVersion.GetValueOrDefault();
            }

            fieldsToUse.ForEach(x => x.Level = level);

            // Lookup is taken before the language fill below, so clones added there are not seen
            // by it. Example: default 1031 and document language 1033, field X only in 1031,
            // yields a 1033 clone of X with Locked cleared.
            var fieldsLookup = fieldsToUse.ToLookup(x => x.LCID);

            //Fehlende Sprachen-Variationen von Feldern werden mit den Default-Sprach-Werten aufgefüllt
            if (fieldsLookup.Contains(defaultLanguage))
            {
                foreach (var lcid in data.DocumentLanguages.Where(x => x.LCID != defaultLanguage).Select(x => x.LCID))
                {
                    foreach (var defaultLanuageField in fieldsLookup[defaultLanguage])
                    {
                        if (!fieldsLookup.Contains(lcid) || fieldsLookup[lcid].All(x => x.FieldDefinitionId != defaultLanuageField.FieldDefinitionId))
                        {
                            var newField = ContainerBuilder.CloneField(defaultLanuageField);
                            newField.Locked = false;
                            newField.LCID = lcid;
                            fieldsToUse.Add(newField);
                        }
                    }
                }
            }

            // Parent fields without a same-definition, same-language own field are cloned in with
            // this unit's validFrom. Own default-language fields get their inherit properties from
            // the matching parent field.
            foreach (var parentField in fields)
            {
                var childField = fieldsToUse.FirstOrDefault(x => x.FieldDefinitionId == parentField.FieldDefinitionId && x.LCID == parentField.LCID);
                if (childField == null)
                {
                    var newField = ContainerBuilder.CloneField(parentField);
                    newField.ValidFrom = setValidFrom;
                    fieldsToUse.Add(newField);
                }
                else if (childField.LCID == defaultLanguage)
                {
                    SetInheritProperties(childField, parentField);
                }
            }

            // ToDictionary throws if two default-language fields share a definition, and the
            // indexer below throws if a non-default-language field has no default-language
            // counterpart.
            var defaultFieldsByFieldDefinitionId = fieldsToUse.Where(x => x.LCID == defaultLanguage).ToDictionary(x => x.FieldDefinitionId, x => x);

            foreach (var field in fieldsToUse.Where(x=> x.LCID != defaultLanguage))
            {
                var defaultField = defaultFieldsByFieldDefinitionId[field.FieldDefinitionId];
                SetInheritProperties(field, defaultField);
            }

            // Only ancestor results are stored, and the stored list is the same instance that is
            // returned to the child.
            if (fieldCache != null && level > 0)
            {
                fieldCache[organizationUnit.Id] = fieldsToUse;
            }
            return fieldsToUse;
        }

        /// <summary>
        /// Initialisiert eine neue Organisationseinheit
        /// </summary>
        /// <param name="parentOrganizationId">Parent is optional, if Guid.Empty is provided a root node will be created which can be dropped onto the hierarchie tree</param>
        public static OrganizationUnitContainer Init(ProxyDataSet proxyDataSet, Guid parentOrganizationId)
        {
            // The tree is loaded from the parent id only, so GetOUPath below can resolve the new
            // unit's whole ancestor chain.
            OrganizationUnitFieldData fieldData;
            int defaultDocumentLanguage;
            InitFieldDataAndDefaultLanguage(new[]{ parentOrganizationId },
                proxyDataSet.Blobs,
                proxyDataSet.FieldDefinitions,
                proxyDataSet.Languages,
                proxyDataSet.Fields,
                proxyDataSet.OrganizationUnits,
                out fieldData,
                out defaultDocumentLanguage);

            OrganizationUnitContainer parentUnit = null;
            if (parentOrganizationId == Guid.Empty)
            {
                // With Guid.Empty the placeholder unit itself is returned, without any ParentId.
                parentUnit = CreateEmpty(fieldData);
            }
            else
            {
                // No cache is passed, so ancestor field lists are rebuilt for this single parent.
                var parentContainer = Create(defaultDocumentLanguage, parentOrganizationId, default(DateTime?), fieldData, null);
                if (parentContainer == null)
                    throw new ArgumentException("could not find organisation with id: " + parentOrganizationId);
                var validFrom = DateTime.Now.Date;
                // Every parent field is cloned with a new id, flagged inherited, moved one level
                // further from its owner and dated today. The new unit therefore starts as a pure
                // copy of what it would inherit.
                var fields = parentContainer.Fields.Select(x =>
                {
                    var clone = x.Clone();
                    clone.Field.Id = Guid.NewGuid();                    
                    clone.Field.Inherited = true;
                    clone.Field.Level = clone.Field.Level + 1;
                    clone.Field.ValidFrom = validFrom;
                    return clone;
                });
                
                var organisationUnit = new OrganizationUnit
                {
                    Id = Guid.NewGuid(),                    
                    Title = "",
                    Path = "//",
                    ChildIds = new List<Guid>(),
                    Permissions = new List<OrganizationUnitPermission>()
                };
                parentUnit = new OrganizationUnitContainer(organisationUnit, fields, new[] { validFrom });
                parentUnit.OrganizationUnit.ParentId = parentOrganizationId;
                // The new unit's title is empty, so a parent with path "//A/B" gives "//A/B/".
                parentUnit.OrganizationUnit.Path = GetOUPath(fieldData, parentUnit.OrganizationUnit);
                // Permissions are cloned item by item; a null parent list stays null.
                parentUnit.OrganizationUnit.Permissions = parentContainer.OrganizationUnit.Permissions?.Select(x => x.Clone()).ToList();
            }
            return parentUnit;
        }

        /// <summary>
        /// Concatenates titles from the root down: root "A" with child "B" gives "//A/B". Every
        /// ParentId on the chain must be a key of data.OrganizationUnits, or the indexer throws.
        /// </summary>
        private static string GetOUPath(OrganizationUnitFieldData data, OrganizationUnit organizationUnit)
        {
            if (organizationUnit == null)
            {
                return "//?";
            }

            if (!organizationUnit.ParentId.HasValue)
            {
                return "//" + organizationUnit.Title;
            }

            var parentOrganizationUnit = data.OrganizationUnits[organizationUnit.ParentId.Value];

            return GetOUPath(data, parentOrganizationUnit) + "/" + organizationUnit.Title;
        }

        /// <summary>
        /// Copies only the fields dated at the container's DateVersion, gives each a new id, and
        /// gives each field that has a blob a new blob id. They are dated newValidFromDate and
        /// marked for saving. The same OrganizationUnit instance is reused, and the new date is
        /// appended to the existing version list.
        /// </summary>
        public static OrganizationUnitContainer CreateScheduledVersion(OrganizationUnitContainer containerToCreateFrom,
            DateTime newValidFromDate)
        {
            var currentValidFromDate = containerToCreateFrom.DateVersion;

            var fields = containerToCreateFrom.Fields.Where(x => x.Field.ValidFrom == currentValidFromDate)
                .Select(x => x.Clone())
                .ToList();

            foreach (var field in fields)
            {
                // Neue ID
                field.Field.Id = Guid.NewGuid();

                // Neue Blob-Id wenn vorhanden
                if (field.Blob != null)
                {
                    field.Field.BlobId = Guid.NewGuid();
                    field.Blob.Id = field.Field.BlobId.Value;
                }

                field.Field.ValidFrom = newValidFromDate;

                // Wird vererbt? --> Trotzdem neu anlegen
                field.Field.Command = field.Field.Inherited
                    ? SyncCommandEnum.Save
                    : SyncCommandEnum.Save;
            }
            
            var availableVersions = containerToCreateFrom.AvailableDateVersions.Concat(new[] {newValidFromDate});

            return new OrganizationUnitContainer(containerToCreateFrom.OrganizationUnit, fields, availableVersions);
        }

        /// <summary>
        /// Re-dates the container's own fields in place and marks them for saving; inherited fields
        /// keep their date and command.
        /// </summary>
        public static void ChangeScheduledDate(OrganizationUnitContainer containerToChangeScheduledDate,
            DateTime newValidFromDate)
        {
            foreach (var field in containerToChangeScheduledDate.Fields)
            {
                if (field.Field.Inherited) continue;

                field.Field.ValidFrom = newValidFromDate;
                field.Field.Command = SyncCommandEnum.Save;
            }
        }
    }
}
