/*
 * Builds ProfileFieldContainer objects from a ProxyDataSet in four ways: loading a stored profile,
 * producing an empty template, starting a new profile for a user, and copying an existing
 * container. Each path first calls InitFieldDataAndDefaultLanguage to gather field definitions,
 * document languages and fields into a ProfileData, together with the default document language.
 * Loading a profile then merges the fields of its organization unit and user into the profile's
 * own fields in CreateFields. Each resulting Field gets its definition data injected and its
 * ValidFrom validated, then is wrapped with its blob and inherited blob in a FieldContainer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalneTro.Shared.Enum;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository.DataTable;
using JalneTro.Shared.NetStandard.Collections.Extensions;

namespace JalneTro.Core.Repository
{
    internal class ProfileFieldContainerBuilder : ContainerBuilder
    {
        public static ProfileFieldContainer Create(ProxyDataSet proxyDataSet, Guid id)
        {
            // Passing null means an id that is not in the data set yields null rather than a new
            // Profile.
            return Create(proxyDataSet, id, overwrittenOrgId:null);
        }
        public static ProfileFieldContainer Create(ProxyDataSet proxyDataSet, Guid id, Guid overwrittenOrgId)
        {
            // Wrapping the Guid selects the nullable overload, so a missing profile is created
            // with this id; Guid.Empty still creates it but leaves its organization unit
            // untouched.
            return Create(proxyDataSet, id, overwrittenOrgId:new Guid?(overwrittenOrgId));
        }

        public static ProfileFieldContainer Create(ProxyDataSet proxyDataSet, Guid profileId, Guid? overwrittenOrgId = null)
        {
            // The id is passed only when the data set holds that profile, so profileData.Profiles
            // ends up with this one profile or with none.
            InitFieldDataAndDefaultLanguage(proxyDataSet.Profiles.ContainsKey(profileId)?new []{ profileId }:Array.Empty<Guid>(), proxyDataSet.Blobs, proxyDataSet.FieldDefinitions, proxyDataSet.Languages, proxyDataSet.Fields, proxyDataSet.Profiles, out var profileData, out int defaultLanguage);

            // Example: an unknown id with overwrittenOrgId null returns null; with any value, a
            // bare Profile carrying only that id is used instead.
            if (!profileData.Profiles.TryGetValue(profileId, out var profile))
            {
                if (overwrittenOrgId.HasValue)
                {
                    profile = new Profile {Id = profileId};
                }
                else
                {
                    return null;
                }
            }

            if (overwrittenOrgId.HasValue && overwrittenOrgId.Value != Guid.Empty)
            {
                profile.OrganizationUnitId = overwrittenOrgId;
            }

            // The flag is taken before the organization unit is looked up; a profile without one
            // asks the builder for Guid.Empty and locks all of the returned fields.
            bool initial = profile.OrganizationUnitId.HasValue;
            // Single throws unless the organization builder returns exactly one container for the
            // id.
            var orgContainer = OrganizationUnitContainerBuilder.Create(proxyDataSet, new[] { profile.OrganizationUnitId.GetValueOrDefault() }).Single();
            var usrContainer = UserContainerBuilder.Create(proxyDataSet, profile.UserId);

            if (!initial)
            {
                orgContainer.Fields.ForEach(x => x.Field.Locked = true);
            }

            // Profile, organization and user fields are merged before definition data is injected,
            // so clones receive the same definition data as the stored fields.
            var fields = CreateFields(profileData, profile, orgContainer, usrContainer, defaultLanguage);

            Field.InjectFieldDefinitionData(fields, profileData.FieldDefinitions);

            var container = fields.Select(x =>
                                          {
                                              // A field with no blob id, or no inherited blob id,
                                              // gets null for that blob in its container.
                                              var blob = x.BlobId == null ? null : profileData.Blobs.Get(x.BlobId.Value);
                                              var inheritBlob = x.InheritedBlobId == null ? null : profileData.Blobs.Get(x.InheritedBlobId.Value);
                                              x.ValidateValidFrom(true);
                                              return new FieldContainer(x, blob, inheritBlob);
                                          }).ToList();

            return new ProfileFieldContainer
            {
                Profile = profile,
                Fields = container
            };
        }

        /// <summary>
        /// Returns the profile's own fields, extended by clones for document languages and parent
        /// fields the profile lacks; parents are organization fields first, then user fields.
        /// </summary>
        internal static IEnumerable<Field> CreateFields(ProfileData data, Profile profile, OrganizationUnitContainer orgContainer, UserContainer usrContainer, int defaultLanguage)
        {
            var parentFields = new List<Field>();

            if (orgContainer != null)
            {
                parentFields.AddRange(orgContainer.Fields.Select(x => x.Field));
            }

            if (usrContainer != null)
            {
                parentFields.AddRange(usrContainer.Fields.Select(x => x.Field));
            }

            // This changes the parent Field objects themselves, so clones made from them below
            // also carry Level 1.
            parentFields.ForEach(x => x.Level = 1);

            // Child fields are those whose OwnerId is the profile id; the list is copied so clones
            // can be appended.
            var childFields = data.Fields.Get(nameof(Field.OwnerId), profile.Id).ToList();

            var profileFieldsLanguageLookup = childFields.ToLookup(x => x.LCID);

            // The lookup is built before any clones are added, so clones made here never count as
            // existing fields in later checks.
            if (profileFieldsLanguageLookup.Contains(defaultLanguage))
            {
                // Example: with default 1031 and document languages 1031 and 1033, a profile field
                // for definition A that exists only in 1031 gets an unlocked 1033 clone whose
                // ValidFrom is reset.
                foreach (var otherLanguage in data.DocumentLanguages.Where(x => x.LCID != defaultLanguage).Select(x => x.LCID))
                {
                    foreach (var defaultLanguageField in profileFieldsLanguageLookup[defaultLanguage])
                    {
                        if (!profileFieldsLanguageLookup.Contains(otherLanguage) || profileFieldsLanguageLookup[otherLanguage].All(x => x.FieldDefinitionId != defaultLanguageField.FieldDefinitionId))
                        {
                            Field cloneField = CloneField(defaultLanguageField);
                            cloneField.Locked = false;
                            cloneField.LCID = otherLanguage;
                            cloneField.ValidFrom = Field.DefaultValidFromDateTime;
                            cloneField.ValidateValidFrom(true);
                            childFields.Add(cloneField);
                        }
                    }
                }
            }
            
            // Clones join childFields, so a later parent field with the same definition and LCID,
            // such as a user field after an organization field, matches that clone instead of
            // being cloned again.
            foreach (var parentField in parentFields)
            {
                var dependingField = childFields.FirstOrDefault(x => x.FieldDefinitionId == parentField.FieldDefinitionId && x.LCID == parentField.LCID);
                // No profile field for this definition and language: the parent field is copied
                // in.
                if (dependingField == null)
                {
                    Field cloneField = CloneField(parentField);

                    // we not necessarly should display the last valid fields. They could have been revoked since
                    cloneField.ValidFrom = Field.DefaultValidFromDateTime;
                    cloneField.ValidateValidFrom(true);
                    childFields.Add(cloneField);
                }
                else if (dependingField.LCID == defaultLanguage)
                {
                    // Inherit properties are set only on matches in the default language; matches
                    // in other languages are left as they are.
                    SetInheritProperties(dependingField, parentField);
                }
            }
            return childFields;
        }

        /// <summary>
        /// Wraps the shared initialization: it creates a ProfileData holding the blobs, fills it
        /// with s_fieldsToInclude, and then records the requested profiles.
        /// </summary>
        internal static void InitFieldDataAndDefaultLanguage(
              IEnumerable<Guid> profileIds,
              ProxyDataTable<Blob, Guid> blobs,
              ProxyDataTable<FieldDefinition, Guid> fieldDefinitions,
              ProxyDataTable<Language, Guid> languages,
              ProxyDataTable<Field, Guid> fields,
              ProxyDataTable<Profile, Guid> profiles,
              out ProfileData resultFieldData,
              out int defaultDocumentLanguage)
        {
            var fieldData = new ProfileData { Blobs = blobs };

            InitFieldDataAndDefaultLanguage(
                profileIds,
                s_fieldsToInclude,
                fieldDefinitions,
                languages,
                fields,
                fieldData,
                out defaultDocumentLanguage);

            // Profiles are keyed by their own Id through Dictionary.Add, so the same id passed
            // twice throws.
            profileIds.Select(id => profiles.Get(id)).ForEach(f => fieldData.Profiles.Add(f.Id, f));

            resultFieldData = fieldData;
        }
        #region copy methods

        /// <summary>
        /// Deep-clones the container and gives the copy its own identity, so saving it creates new
        /// records beside the source.
        /// </summary>
        public static ProfileFieldContainer Copy(ProfileFieldContainer profile)
        {
            if (profile == null)
            {
                return null;
            }

            var result = profile.Clone();

            Guid newProfileId = Guid.NewGuid();
            result.Profile.Id = newProfileId;

            result.Fields.ForEach(x =>
                                  {
                                      // Every field gets a new id and the new owner; a field that
                                      // has a blob also gets a fresh blob id, set on both the
                                      // field and the blob to keep them linked.
                                      x.Field.Id = Guid.NewGuid();
                                      x.Field.OwnerId = newProfileId;

                                      if (x.Blob != null)
                                      {
                                          x.Field.BlobId = Guid.NewGuid();
                                          x.Blob.Id = x.Field.BlobId.Value;
                                      }
                                      // Only the profile's own, non-inherited fields are marked
                                      // for saving; inherited ones keep their command.
                                      if (!x.Field.Inherited)
                                      {
                                          x.Field.Command = SyncCommandEnum.Save;
                                      }
                                  });

            // Shares are dropped, and the title is marked, for example "Sales" becomes "Sales*".
            result.Profile.ProfileShares = new List<ProfileShare>();

            result.Profile.Title += "*";

            // The copy does not take over the Outlook default from its source.
            if (result.Profile.IsDefaultEmailProfile())
            {
                result.Profile.UnsetDefault(ProfileDefault.Outlook);
            }

            // The copy starts with a single signature at priority 0 that points at the new
            // profile.
            result.Profile.Signer = new List<Signature>
            {
                new Signature
                {
                    Id = Guid.NewGuid(),
                    Priority = 0,
                    SignerId = result.Profile.Id
                }
            };

            return result;
        }

        #endregion

        #region Creation

        /// <summary>
        /// Builds a template with a Guid.Empty profile: for each document language, one inherited
        /// Field per loaded definition, ordered by Column, then Row, then Sort.
        /// </summary>
        internal static ProfileFieldContainer EmptyProfileFieldContainer(ProxyDataTable<Blob, Guid> blobs, ProxyDataTable<FieldDefinition, Guid> fieldDefinitions,
                                                                        ProxyDataTable<Language, Guid> languages, ProxyDataTable<Field, Guid> fields,
                                                                        ProxyDataTable<Profile, Guid> profiles)
        {
            // No profile ids are passed, so fieldData holds definitions and languages but no
            // profiles.
            InitFieldDataAndDefaultLanguage(Array.Empty<Guid>(), blobs, fieldDefinitions, languages, fields, profiles, out var fieldData, out int defaultLanguage);

            var result = new ProfileFieldContainer
            {
                Profile = new Profile
                {
                    Id = Guid.Empty
                },
                Fields = new List<FieldContainer>()
            };

            var fieldDefinitionDict = fieldData.FieldDefinitions;
            foreach (var language in fieldData.DocumentLanguages)
            {
                // Example: two document languages and five definitions give ten containers,
                // grouped by language.
                result.Fields.AddRange(fieldDefinitionDict.Values.OrderBy(o => o.Column).ThenBy(o => o.Row).ThenBy(o => o.Sort)
                        .Select(x => new FieldContainer(
                                                        new Field(x, Guid.Empty, language.LCID)
                                                        {
                                                            Inherited = true,
                                                            InheritedLCID = language.LCID
                                                        })));
            }
            return result;
        }

        public static ProfileFieldContainer EmptyProfileFieldContainer(ProxyDataSet proxyDataSet)
        {
            return EmptyProfileFieldContainer(proxyDataSet.Blobs, proxyDataSet.FieldDefinitions, proxyDataSet.Languages, proxyDataSet.Fields, proxyDataSet.Profiles);
        }

        /// <summary>
        /// Starts a new profile for the given user with a fresh id and one signature at priority 0,
        /// then adds copies of the user's fields at Level 1.
        /// </summary>
        public static ProfileFieldContainer InitProfileFieldContainer(ProxyDataSet proxyDataSet, UserContainer userContainer)
        {
            InitFieldDataAndDefaultLanguage(Array.Empty<Guid>(), proxyDataSet.Blobs, proxyDataSet.FieldDefinitions, proxyDataSet.Languages, proxyDataSet.Fields, proxyDataSet.Profiles, out var fieldData, out int defaultLanguage);

            Guid idProfile = Guid.NewGuid();
            Guid idUser = userContainer.User.Id;
            string userName = userContainer.User.Title;

            var profile = new Profile
            {
                Id = idProfile,
                UserId = idUser,
                UserName = userContainer.User.Title,
                Signer = new List<Signature>
                {
                    new Signature
                    {
                        Id = Guid.NewGuid(),
                        Priority = 0,
                        SignerId = idProfile
                    }
                }
            };

            var container = new ProfileFieldContainer
            {
                Profile = profile,
                Fields = new List<FieldContainer>()
            };

            var userFields = userContainer.Fields.Select(x => CloneField(x, idUser, userName)).ToList();
            userFields.ForEach(x => x.Field.Level = 1);

            container.Fields.AddRange(userFields);

            // The organization unit is assigned only when exactly one unit passes
            // CanCurrentUseThis; zero or several units leave it unset.
            var orgUnits = proxyDataSet.OrganizationUnits.Where(x => x.CanCurrentUseThis()).ToList();

            if (orgUnits.Count == 1)
            {
                var orgUnitContainer = OrganizationUnitContainerBuilder.Create(proxyDataSet, orgUnits.Select(ou => ou.Id).Take(1).ToArray()).Single();

                var idOrgUnit = orgUnitContainer.OrganizationUnit.Id;
                var orgTitle = orgUnitContainer.OrganizationUnit.Title;

                profile.OrganizationUnitId = idOrgUnit;
                profile.OrganizationUnitName = orgTitle;

                var orgUnitFields = orgUnitContainer.Fields.Select(x => CloneField(x, idOrgUnit, orgTitle)).ToList();
                // Raises each cloned organization field's Level by one from the level the clone
                // already carries.
                orgUnitFields.ForEach(x => x.Field.Level = x.Field.Level + 1);

                container.Fields.AddRange(orgUnitFields);
            }
            else
            {
                // Without a single usable unit, placeholder fields are added instead: locked,
                // inherited, Level 1, one for each Profile-part definition in each document
                // language.
                var fieldDefinitionDict = fieldData.FieldDefinitions;

                foreach (var language in fieldData.DocumentLanguages)
                {
                    var fields = fieldDefinitionDict.Values.Where(x => x.PartOf == FieldPartOfEnum.Profile)
                        .Select(x => new FieldContainer(new Field(x, idProfile, language.LCID)
                        {
                            Locked = true,
                            Level = 1,
                            Inherited = true,
                            InheritedLCID = language.LCID
                        }));
                    container.Fields.AddRange(fields);
                }
            }

            return container;
        }


        #endregion

        /// <summary>
        /// Passed to the shared initialization; it names the two parts, OrganizationUnit and
        /// Profile.
        /// </summary>
        private static readonly HashSet<FieldPartOfEnum> s_fieldsToInclude = new HashSet<FieldPartOfEnum>
        {
            FieldPartOfEnum.OrganizationUnit,
            FieldPartOfEnum.Profile
        };

        /// <summary>
        /// Extends FieldData with the loaded profiles, keyed by profile Id and filled by
        /// InitFieldDataAndDefaultLanguage.
        /// </summary>
        internal class ProfileData : FieldData
        {
            public Dictionary<Guid, Profile> Profiles { get; set; } = new Dictionary<Guid, Profile>();
        }
    }
}
