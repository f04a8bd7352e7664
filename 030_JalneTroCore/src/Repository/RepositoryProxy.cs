/*
 * Template management for the repository proxy, run against the in-memory tables of
 * `_proxyDataSet`: template groups, templates, favorites, template documents, document functions
 * and relations. Single rows are fetched with `Get` by row `Id`, and groups of rows through named
 * indexes such as "TemplateId", "MetaTemplateId" and "TemplateGroup_Id". Several rows can share
 * one `TemplateId` as versions, and at most one of them is treated as the published one. Lookup
 * methods filter those rows by application meta type, language, publish state and profile
 * permissions. Copy, move and branch run inside a `CreateScope` block, and `CreateTemplateCopy`
 * writes cloned documents and relations to the tables straight away while leaving the new template
 * row for its caller to store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.Logging;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository.DataTable;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Documents.Outlook;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Pipeline.Infrastructure;
using JalneTro.Shared.Document;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Collections.Extensions;
using JalneTro.Shared.Repository;

namespace JalneTro.Core.Repository
{
    public partial class RepositoryProxy : IRepositoryProxy
    {
        /// <summary>
        /// Makes the group table match the given list. Groups in the table whose Id is not in the
        /// list are removed, and every template pointing at them through "TemplateGroup_Id" is
        /// deleted first. Then each listed group is inserted or updated. Example: table {A,B,C} and
        /// list {A,D} remove B and C, update A and insert D. An empty list removes all groups.
        /// </summary>
        public void SaveTemplateGroups(List<TemplateGroup> templateGroups)
        {
            ProxyDataTable<TemplateGroup, Guid> templateGroupTable = this._proxyDataSet.TemplateGroups;
            // `ToList` fixes the set of removed groups before any template or group is deleted, so
            // later deletions cannot change which groups the query yields.
            List<TemplateGroup> removedGroups = (from i in templateGroupTable.Select((TemplateGroup x) => x.Id).Except(from x in templateGroups
                                                                                                      select x.Id)
                                         select this._proxyDataSet.TemplateGroups.Get(i)).ToList();
            (from t in removedGroups.SelectMany((TemplateGroup g) => this._proxyDataSet.Templates.GetViaIndex("TemplateGroup_Id", g.Id))
             select t.TemplateId).ToHashSet().ForEach(this.DeleteTemplate);
            // Groups are deleted only after their templates, so no template is left pointing at a
            // deleted group.
            removedGroups.ForEach(templateGroupTable.Delete);
            foreach (TemplateGroup templateGroup in templateGroups)
            {
                templateGroupTable.InsertOrUpdate(templateGroup);
            }
        }

        /// <summary>
        /// `templateId` is a row Id, but the favorite stores the row's `TemplateId`. Nothing is
        /// added when the row is unknown or a favorite for that `TemplateId` exists.
        /// `SingleOrDefault` throws if two favorites already share it.
        /// </summary>
        public void AddToFavorites(Guid templateId)
        {
            Template template = this._proxyDataSet.Templates.Get(templateId);
            if (template != null && this._proxyDataSet.UserFavoriteTemplates.GetViaIndex("TemplateId", template.TemplateId).SingleOrDefault() == null)
            {
                UserFavoriteTemplate favorite = new UserFavoriteTemplate
                {
                    Id = Guid.NewGuid(),
                    TemplateId = template.TemplateId
                };
                this._proxyDataSet.UserFavoriteTemplates.InsertOrUpdate(favorite);
            }
        }

        /// <summary>
        /// Unknown templates and templates that are not favorites are ignored. The lookup goes
        /// through the row's `TemplateId`, as in `AddToFavorites`.
        /// </summary>
        public void RemoveFromFavorites(Guid templateId)
        {
            Template template = this._proxyDataSet.Templates.Get(templateId);
            if (template != null)
            {
                UserFavoriteTemplate userFavoriteTemplate = this._proxyDataSet.UserFavoriteTemplates.GetViaIndex("TemplateId", template.TemplateId).SingleOrDefault();
                if (userFavoriteTemplate != null)
                {
                    this._proxyDataSet.UserFavoriteTemplates.Delete(userFavoriteTemplate.Id);
                }
            }
        }

        /// <summary>
        /// A read with a side effect: each favorite whose `TemplateId` has no published version is
        /// deleted from the favorites table. The remaining published templates are returned ordered
        /// by `Sort`.
        /// </summary>
        public List<Template> GetFavorites()
        {
            // The favorites are copied to an array first, so deleting stale favorites inside the
            // loop does not disturb the enumeration.
            UserFavoriteTemplate[] favorites = this._proxyDataSet.UserFavoriteTemplates.ToArray();
            List<Template> templates = new List<Template>();
            foreach (UserFavoriteTemplate userFavoriteTemplate in favorites)
            {
                // The predicate picks the published version among all versions of the
                // `TemplateId`. `SingleOrDefault` throws if two of them are published.
                Template template = this._proxyDataSet.Templates.GetViaIndex("TemplateId", userFavoriteTemplate.TemplateId).SingleOrDefault((Template t) => t.IsPublished);
                if (template != null)
                {
                    templates.Add(template);
                }
                else
                {
                    this._proxyDataSet.UserFavoriteTemplates.Delete(userFavoriteTemplate);
                }
            }

            return templates.OrderBy((Template x) => x.Sort).ToList();
        }

        /// <summary>
        /// Meta templates of the application marked `CanBeSubDocument` select the template rows
        /// through "MetaTemplateId". Only rows that are sub documents and published are kept,
        /// sorted by `Sort`.
        /// </summary>
        public List<Template> GetSubDocuments(SenderType application)
        {
            IEnumerable<Guid> metaTemplateIds = from x in new MetaTemplateDirectory().GetByApplication(application)
                                           where x.CanBeSubDocument
                                           select x.Id;
            return metaTemplateIds.SelectMany((Guid m) => this._proxyDataSet.Templates.GetViaIndex("MetaTemplateId", m)).Where((Template t) => t.IsSubDocument && t.IsPublished).OrderBy((Template t) => t.Sort).ToList();
        }

        /// <summary>
        /// Returns a deferred query, so `TemplateAdminMode` and `CurrentUser` are read when the
        /// caller enumerates it, not when this method runs. When `profileId` is null,
        /// `DefaultProfileId` is used.
        /// </summary>
        public IOrderedEnumerable<Template> GetCurrentCampaignTemplates(SenderType application, int documentLanguageId, Guid? profileId = null)
        {
            // Only Outlook and Word have a campaign meta template, so any other application throws
            // `ArgumentOutOfRangeException`.
            if (application != SenderType.Outlook && application != SenderType.Word)
            {
                throw new ArgumentOutOfRangeException("application");
            }

            Profile currentProfile = this.GetProfile(profileId ?? this.DefaultProfileId);
            // The earlier `Where` keeps only templates supporting the language, so the first sort
            // key is false for all of them. Order then comes from `PublishPriority` (null counts
            // as 0), then `PublishStart` (null counts as `DateTime.MinValue`, so those rows sort
            // last), then `RowVersion`, each descending.
            return ((application != SenderType.Outlook) ? this._proxyDataSet.Templates.GetViaIndex("MetaTemplateId", WordCampaignTemplate.ID) : this._proxyDataSet.Templates.GetViaIndex("MetaTemplateId", OutlookCampaignTemplate.ID)).Where((Template t) => t.IsTimelyPublished()).Where((Template t) => t.SupportedLanguages.Any((int x) => x == documentLanguageId))
                                                                                                                                                                                                                         .Where((Template t) => this.TemplateAdminMode || t.IsReleasedAndPermissionsAreSet(currentProfile, this.CurrentUser))
                                                                                                                                                                                                                         .OrderBy((Template t) => t.SupportedLanguages.All((int x) => x != documentLanguageId))
                                                                                                                                                                                                                         .ThenByDescending((Template t) => t.PublishPriority.GetValueOrDefault())
                                                                                                                                                                                                                         .ThenByDescending((Template t) => t.PublishStart ?? DateTime.MinValue)
                                                                                                                                                                                                                         .ThenByDescending((Template t) => t.RowVersion);
        }

        /// <summary>
        /// Unlike the campaign lookup, no timely-publish filter or ordering is applied. The result
        /// is a deferred query over Outlook message templates supporting `docLanguage`.
        /// </summary>
        public IEnumerable<Template> GetCurrentMailTemplates(Guid profileId, int docLanguage)
        {
            IEnumerable<Template> viaIndex = this._proxyDataSet.Templates.GetViaIndex("MetaTemplateId", OutlookMessageTemplate.ID);
            Profile currentProfile = this.GetProfile(profileId);
            return viaIndex.Where((Template t) => t.SupportedLanguages.Any((int x) => x == docLanguage))
                           .Where((Template t) => this.TemplateAdminMode || t.IsReleasedAndPermissionsAreSet(currentProfile, this.CurrentUser));
        }

        /// <summary>
        /// Only Outlook is accepted. No `IsTimelyPublished` check is made. Returns null when no
        /// disclaimer supports the language or passes the permission check.
        /// </summary>
        public Template GetCurrentDisclaimerTemplate(SenderType application, int documentLanguageId, Guid? profileId = null)
        {
            if (application != SenderType.Outlook)
            {
                throw new ArgumentOutOfRangeException("application");
            }

            Profile currentProfile = this.GetProfile(profileId ?? this.DefaultProfileId);
            return this._proxyDataSet.Templates.GetViaIndex("MetaTemplateId", OutlookDisclaimerTemplate.ID).Where((Template t) => t.SupportedLanguages.Any((int x) => x == documentLanguageId))
                                                                                                                      .Where((Template t) => this.TemplateAdminMode || t.IsReleasedAndPermissionsAreSet(currentProfile, this.CurrentUser))
                                                                                                                      .OrderBy((Template t) => t.SupportedLanguages.All((int x) => x != documentLanguageId))
                                                                                                                      .FirstOrDefault();
        }

        /// <summary>
        /// First renumbers the group's published templates to `Sort` 0..n-1 in their current order,
        /// then swaps the `Sort` values of the two templates. Returns true only when the two
        /// swapped templates were the only changed rows. Example: sorts [0,1,5], swapping the first
        /// two, also rewrites the third to 2, so three rows change and the result is false.
        /// </summary>
        public bool ChangeTemplateSortOrder(Guid templateGroupId, Guid template1Id, Guid template2Id)
        {
            IList<Template> publishedTemplatesOfGroupOrdered = this.GetPublishedTemplatesOfGroupOrdered(templateGroupId);
            List<Template> changedTemplates = new List<Template>();
            Template template1 = null;
            Template template2 = null;
            for (int i = 0; i < publishedTemplatesOfGroupOrdered.Count; i++)
            {
                Template current = publishedTemplatesOfGroupOrdered[i];
                // Tracks whether the current template is already in `changedTemplates`, so a
                // template that was renumbered and is also a swap target is added once.
                bool isCollected = false;
                if (current.Sort != i)
                {
                    current.Sort = i;
                    changedTemplates.Add(current);
                    isCollected = true;
                }

                // The `else if` means equal `template1Id` and `template2Id` never set `template2`,
                // so swapping a template with itself throws below.
                if (current.Id == template1Id)
                {
                    template1 = current;
                    if (!isCollected)
                    {
                        changedTemplates.Add(current);
                    }

                    isCollected = true;
                }
                else if (current.Id == template2Id)
                {
                    template2 = current;
                    if (!isCollected)
                    {
                        changedTemplates.Add(current);
                    }
                }
            }

            if (template1 == null)
            {
                throw new InvalidOperationException(string.Format("Could not find template with ID '{0}' in group with ID '{1}' when trying to change the order.", template1Id, templateGroupId));
            }

            if (template2 == null)
            {
                throw new InvalidOperationException(string.Format("Could not find template with ID '{0}' in group with ID '{1}' when trying to change the order.", template2Id, templateGroupId));
            }

            // The swap uses the renumbered values, so the two templates exchange positions in the
            // contiguous 0..n-1 order.
            int sort2 = template2.Sort;
            int sort1 = template1.Sort;
            template1.Sort = sort2;
            template2.Sort = sort1;
            // All renumbered and swapped rows are written in a single `InsertOrUpdate` call.
            this._proxyDataSet.Templates.InsertOrUpdate(changedTemplates);
            return changedTemplates.Count == 2;
        }

        /// <summary>
        /// Copy clones only the published version into a new `TemplateId`, optionally in another
        /// group. Move re-parents every version, and in that branch `targetTemplateGroupId.Value`
        /// throws when no target is given. Both place the template after the highest `Sort` of the
        /// target group.
        /// </summary>
        public void CopyOrMoveTemplate(Guid publicTemplateId, Guid? targetTemplateGroupId, string newName, bool copy)
        {
            using (this._proxyDataSet.CreateScope())
            {
                if (copy)
                {
                    List<Template> copies = new List<Template>();
                    // With no published version nothing is copied; the `using` block still
                    // disposes the scope on this early return.
                    Template publishedTemplate = this._proxyDataSet.Templates.GetViaIndex("TemplateId", publicTemplateId).SingleOrDefault((Template t) => t.IsPublished);
                    if (publishedTemplate == null)
                    {
                        return;
                    }

                    Template templateCopy = this.CreateTemplateCopy(publishedTemplate);
                    copies.Add(templateCopy);
                    if (targetTemplateGroupId.HasValue)
                    {
                        templateCopy.TemplateGroup_Id = targetTemplateGroupId.GetValueOrDefault();
                    }

                    // `DefaultIfEmpty(0)` gives an empty group a max of 0, so the copy gets `Sort`
                    // 1. A group max of 7 gives 8. At `int.MaxValue` the value saturates instead
                    // of overflowing.
                    int maxSort = this._proxyDataSet.Templates.GetViaIndex("TemplateGroup_Id", templateCopy.TemplateGroup_Id).Select((Template x) => x.Sort).DefaultIfEmpty(0)
                                                .Max();
                    templateCopy.Sort = ((maxSort == int.MaxValue) ? int.MaxValue : (maxSort + 1));
                    TemplateLocalize templateLocalize = null;
                    if (newName != null)
                    {
                        templateLocalize = this.SetNewName(newName, templateCopy);
                    }

                    Guid sourceGroupId = publishedTemplate.TemplateGroup_Id;
                    // Only a copy into its own source group, with the target given explicitly,
                    // gets the marker. Every localized name except the renamed entry gets "*"
                    // appended, so the copy can be told apart from the source.
                    if (sourceGroupId == targetTemplateGroupId.GetValueOrDefault() && targetTemplateGroupId.HasValue)
                    {
                        foreach (TemplateLocalize otherLocalize in templateCopy.LocalizedText.Except(templateLocalize.WrapInArray()))
                        {
                            otherLocalize.Name += "*";
                        }
                    }

                    // The list holds only the single copy, which is written here. Its cloned
                    // documents and relations were already written by `CreateTemplateCopy`.
                    copies.ForEach(delegate (Template t)
                    {
                        this._proxyDataSet.Templates.InsertOrUpdate(t);
                    });
                }
                else
                {
                    // The versions are copied to an array before their `TemplateGroup_Id`, an
                    // index key, is changed below.
                    IEnumerable<Template> versions = this._proxyDataSet.Templates.GetViaIndex("TemplateId", publicTemplateId).ToArray();
                    if (versions.Any())
                    {
                        int maxSort = this._proxyDataSet.Templates.GetViaIndex("TemplateGroup_Id", targetTemplateGroupId.Value).Select((Template x) => x.Sort).DefaultIfEmpty(0)
                                                    .Max();
                        int newSort = ((maxSort == int.MaxValue) ? int.MaxValue : (maxSort + 1));
                        // Every version gets the same target group and the same new `Sort`, so
                        // they stay together as one entry in the target group.
                        foreach (Template version in versions)
                        {
                            version.TemplateGroup_Id = targetTemplateGroupId.Value;
                            version.Sort = newSort;
                        }

                        if (newName != null)
                        {
                            // Only the published version is renamed. `Single` throws if none or
                            // more than one version is published.
                            Template publishedTemplate = versions.Single((Template t) => t.IsPublished);
                            this.SetNewName(newName, publishedTemplate);
                        }

                        versions.ForEach(delegate (Template t)
                        {
                            this._proxyDataSet.Templates.InsertOrUpdate(t);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Clones the row with Id `internalTemplateId` inside a scope and stores it. Returns the
        /// new row Id; the branch also gets a new `TemplateId` from `CreateTemplateCopy`.
        /// </summary>
        public Guid BranchTemplateInternal(Guid internalTemplateId)
        {
            Guid retVal;
            using (IDisposable scope = this._proxyDataSet.CreateScope())
            {
                Template template = this._proxyDataSet.Templates.Get(internalTemplateId);
                Template branch = this.CreateTemplateCopy(template);
                retVal = branch.Id;
                this._proxyDataSet.Templates.InsertOrUpdate(branch);
            }

            return retVal;
        }

        /// <summary>
        /// Picks the localized entry for the current UI language LCID, else the default UI
        /// language, else the first entry, and overwrites its `Name`. Returns null when the
        /// template is null or has no localized text. `SingleOrDefault` throws when two entries
        /// share the chosen LCID.
        /// </summary>
        private TemplateLocalize SetNewName(string newName, Template targetTemplate)
        {
            TemplateLocalize templateLocalize = null;
            if (targetTemplate != null)
            {
                templateLocalize = targetTemplate.LocalizedText.SingleOrDefault((TemplateLocalize x) => x.Lcid == this.GetUILanguage().LCID)
                                   ?? targetTemplate.LocalizedText.SingleOrDefault((TemplateLocalize x) => x.Lcid == this.GetDefaultUiLanguage().LCID)
                                   ?? targetTemplate.LocalizedText.FirstOrDefault();
                if (templateLocalize != null)
                {
                    templateLocalize.Name = newName;
                }
            }

            return templateLocalize;
        }

        /// <summary>
        /// Builds a new template with fresh `Id` and `TemplateId` and stores clones of its
        /// documents and attached relations pointing at the new `Id`. The template itself is not
        /// inserted; the caller must do that. The new row Id is used as the foreign key here, not
        /// `TemplateId`.
        /// </summary>
        private Template CreateTemplateCopy(Template templateToCopy)
        {
            Template template = ObjectMapper.MapFrom(templateToCopy);
            template.Id = Guid.NewGuid();
            template.TemplateId = Guid.NewGuid();
            template.LocalizedText = ObjectMapper.MapManyFrom(templateToCopy.LocalizedText).ToList();
            // New lists are created, so adding or removing languages or permissions on the copy
            // does not change the source template's lists.
            template.SupportedLanguages = new List<int>(templateToCopy.SupportedLanguages.ToArray());
            template.Permissions = new List<TemplatePermission>(templateToCopy.Permissions);
            // A null `TagItems` on the source becomes an empty list on the copy.
            template.TagItems = ((templateToCopy.TagItems == null) ? new List<TagItem>() : templateToCopy.TagItems.ToList());
            template.DocumentStaleDate = templateToCopy.DocumentStaleDate;
            template.DocumentStaleInformation = templateToCopy.DocumentStaleInformation;
            List<TemplateDocument> templateDocuments = this._proxyDataSet.TemplateDocuments.GetViaIndex("TemplateId", templateToCopy.Id).ToList();
            foreach (TemplateDocument templateDocument in templateDocuments)
            {
                // Null document entries are skipped with a high-priority warning instead of
                // failing the whole copy.
                if (templateDocument == null)
                {
                    this.Logger.Log("CreateTemplateCopy::TemplateDocument not found!", Category.Warn, Priority.High);
                    continue;
                }

                TemplateDocument documentCopy = ObjectMapper.MapFrom(templateDocument);
                documentCopy.Id = Guid.NewGuid();
                documentCopy.TemplateId = template.Id;
                // The blob is keyed by the new document Id, and its byte array is cloned, so the
                // copy does not share a buffer with the source document.
                documentCopy.Document = new BlobReferenceChunk(documentCopy.Id.ToString())
                {
                    Content = (byte[])templateDocument.Document.Content.Clone()
                };
                this._proxyDataSet.TemplateDocuments.InsertOrUpdate(documentCopy);
            }

            // Each mapped document function is re-pointed to the new template `Id` and given its
            // own Id.
            template.DocumentFunctions = ObjectMapper.MapManyFrom(templateToCopy.DocumentFunctions).ToList();
            foreach (TemplateDocumentFunction documentFunction in template.DocumentFunctions)
            {
                documentFunction.TemplateId = template.Id;
                documentFunction.Id = Guid.NewGuid();
            }

            // Relations attached to the source row are duplicated with new Ids pointing at the new
            // template.
            foreach (TemplateRelation attachedTemplateRelation in this.GetAttachedTemplateRelations(templateToCopy.Id))
            {
                TemplateRelation templateRelation = ObjectMapper.MapFrom(attachedTemplateRelation);
                templateRelation.Id = Guid.NewGuid();
                templateRelation.TemplateId = template.Id;
                this._proxyDataSet.TemplateRelations.InsertOrUpdate(templateRelation);
            }

            return template;
        }

        /// <summary>
        /// After recording the id under the templates key, `RecentListUpdatedEvent` is raised
        /// through the WPF dispatcher with `InvokeAsync`. Subscribers therefore run on the UI
        /// thread, after this method may already have returned.
        /// </summary>
        public void AddToRecentlyUsedTemplates(Guid templateId)
        {
            AddToRecentlyUsed(_recentlyUsedTemplatesKey, templateId);
            Application.Current.Dispatcher.InvokeAsync(() => RecentListUpdatedEvent?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// Uses the same storage as templates under the snippets key, but raises no update event.
        /// </summary>
        public void AddToRecentlyUsedSnippets(Guid snippetId)
        {
            AddToRecentlyUsed(_recentlyUsedSnippetsKey, snippetId);
        }
    }
}
