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
        /// Groups in the store but absent from the list are removed together with all their
        /// templates, so an empty list deletes every group and template. The remaining groups are
        /// then inserted or updated.
        /// </summary>
        public void SaveTemplateGroups(List<TemplateGroup> list)
        {
            ProxyDataTable<TemplateGroup, Guid> reference = this._proxyDataSet.TemplateGroups;
            // Materialised with ToList before any delete, so the table is not changed while this
            // query still enumerates it.
            List<TemplateGroup> list2 = (from i in reference.Select((TemplateGroup x) => x.Id).Except(from x in list
                                                                                                      select x.Id)
                                         select this._proxyDataSet.TemplateGroups.Get(i)).ToList();
            (from t in list2.SelectMany((TemplateGroup g) => this._proxyDataSet.Templates.GetViaIndex("TemplateGroup_Id", g.Id))
             select t.TemplateId).ToHashSet().ForEach(new Action<Guid>(this.DeleteTemplate));
            list2.ForEach(new Action<TemplateGroup>(reference.Delete));
            foreach (TemplateGroup item in list)
            {
                reference.InsertOrUpdate(item);
            }
        }

        public void AddToFavorites(Guid templateId)
        {
            Template template = this._proxyDataSet.Templates.Get(templateId);
            // At most one favourite per TemplateId. An unknown template id does nothing.
            if (template != null && this._proxyDataSet.UserFavoriteTemplates.GetViaIndex("TemplateId", template.TemplateId).SingleOrDefault() == null)
            {
                UserFavoriteTemplate item = new UserFavoriteTemplate
                {
                    Id = Guid.NewGuid(),
                    TemplateId = template.TemplateId
                };
                this._proxyDataSet.UserFavoriteTemplates.InsertOrUpdate(item);
            }
        }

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

        public List<Template> GetFavorites()
        {
            // Snapshot, because the loop deletes from this table.
            UserFavoriteTemplate[] array = this._proxyDataSet.UserFavoriteTemplates.ToArray();
            List<Template> list = new List<Template>();
            UserFavoriteTemplate[] array2 = array;
            foreach (UserFavoriteTemplate userFavoriteTemplate in array2)
            {
                // Favourites whose template has no published row are deleted as a side effect of
                // reading. Throws if more than one published row matches.
                Template template = this._proxyDataSet.Templates.GetViaIndex("TemplateId", userFavoriteTemplate.TemplateId).SingleOrDefault((Template t) => t.IsPublished);
                if (template != null)
                {
                    list.Add(template);
                }
                else
                {
                    this._proxyDataSet.UserFavoriteTemplates.Delete(userFavoriteTemplate);
                }
            }

            return list.OrderBy((Template x) => x.Sort).ToList();
        }

        public List<Template> GetSubDocuments(SenderType application)
        {
            IEnumerable<Guid> enumerable = from x in new MetaTemplateDirectory().GetByApplication(application)
                                           where x.CanBeSubDocument
                                           select x.Id;
            return enumerable.SelectMany((Guid m) => this._proxyDataSet.Templates.GetViaIndex("MetaTemplateId", m)).Where((Template t) => t.IsSubDocument && t.IsPublished).OrderBy((Template t) => t.Sort).ToList();
        }

        /// <summary>
        /// Only Outlook and Word are accepted. The result is lazy, so the filters and admin mode
        /// are evaluated on enumeration. The order puts higher PublishPriority first (null as 0),
        /// then the later PublishStart (null last), then the higher RowVersion.
        /// </summary>
        public IOrderedEnumerable<Template> GetCurrentCampaignTemplates(SenderType application, int documentLanguageId, Guid? profileId = null)
        {
            if (application != SenderType.Outlook && application != SenderType.Word)
            {
                throw new ArgumentOutOfRangeException("application");
            }

            Profile currentProfile = this.GetProfile(profileId ?? this.DefaultProfileId);
            return ((application != SenderType.Outlook) ? this._proxyDataSet.Templates.GetViaIndex("MetaTemplateId", WordCampaignTemplate.ID) : this._proxyDataSet.Templates.GetViaIndex("MetaTemplateId", OutlookCampaignTemplate.ID)).Where((Template t) => t.IsTimelyPublished()).Where((Template t) => t.SupportedLanguages.Any((int x) => x == documentLanguageId))
                                                                                                                                                                                                                         .Where((Template t) => this.TemplateAdminMode || t.IsReleasedAndPermissionsAreSet(currentProfile, this.CurrentUser))
                                                                                                                                                                                                                         .OrderBy((Template t) => t.SupportedLanguages.All((int x) => x != documentLanguageId))
                                                                                                                                                                                                                         .ThenByDescending((Template t) => t.PublishPriority.GetValueOrDefault())
                                                                                                                                                                                                                         .ThenByDescending((Template t) => t.PublishStart ?? DateTime.MinValue)
                                                                                                                                                                                                                         .ThenByDescending((Template t) => t.RowVersion);
        }

        /// <summary>
        /// Unlike campaigns, no timely-publish filter and no ordering are applied here.
        /// </summary>
        public IEnumerable<Template> GetCurrentMailTemplates(Guid profileId, int docLanguage)
        {
            IEnumerable<Template> viaIndex = this._proxyDataSet.Templates.GetViaIndex("MetaTemplateId", OutlookMessageTemplate.ID);
            Profile currentProfile = this.GetProfile(profileId);
            return viaIndex.Where((Template t) => t.SupportedLanguages.Any((int x) => x == docLanguage))
                           .Where((Template t) => this.TemplateAdminMode || t.IsReleasedAndPermissionsAreSet(currentProfile, this.CurrentUser));
        }

        /// <summary>
        /// Only Outlook is accepted. Returns null when no template matches the language and
        /// permissions.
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
        /// Renumbers the group's published templates to 0..n-1 in their current order, then swaps
        /// the Sort of the two templates. Returns true only when no other row needed renumbering.
        /// Example: sorts 0,1,5 and swapping the first two gives 2 becomes 2, three rows written,
        /// false. Passing the same id twice always throws, because the else-if never sets the
        /// second template.
        /// </summary>
        public bool ChangeTemplateSortOrder(Guid templateGroupId, Guid template1Id, Guid template2Id)
        {
            IList<Template> publishedTemplatesOfGroupOrdered = this.GetPublishedTemplatesOfGroupOrdered(templateGroupId);
            List<Template> list = new List<Template>();
            Template template = null;
            Template template2 = null;
            for (int i = 0; i < publishedTemplatesOfGroupOrdered.Count; i++)
            {
                Template template3 = publishedTemplatesOfGroupOrdered[i];
                bool flag = false;
                // A row is collected here when its Sort is off, and again below only if it is one
                // of the two being swapped. The flag keeps it from being collected twice.
                if (template3.Sort != i)
                {
                    template3.Sort = i;
                    list.Add(template3);
                    flag = true;
                }

                if (template3.Id == template1Id)
                {
                    template = template3;
                    if (!flag)
                    {
                        list.Add(template3);
                    }

                    flag = true;
                }
                else if (template3.Id == template2Id)
                {
                    template2 = template3;
                    if (!flag)
                    {
                        list.Add(template3);
                    }
                }
            }

            if (template == null)
            {
                throw new InvalidOperationException(string.Format("Could not find template with ID '{0}' in group with ID '{1}' when trying to change the order.", template1Id, templateGroupId));
            }

            if (template2 == null)
            {
                throw new InvalidOperationException(string.Format("Could not find template with ID '{0}' in group with ID '{1}' when trying to change the order.", template2Id, templateGroupId));
            }

            int sort2 = template2.Sort;
            int sort1 = template.Sort;
            template.Sort = sort2;
            template2.Sort = sort1;
            this._proxyDataSet.Templates.InsertOrUpdate(list);
            return list.Count == 2;
        }

        public void CopyOrMoveTemplate(Guid publicTemplateId, Guid? targetTemplateGroupId, string newName, bool copy)
        {
            using (this._proxyDataSet.CreateScope())
            {
                if (copy)
                {
                    List<Template> list = new List<Template>();
                    // Only the published row is copied. If there is none, nothing happens.
                    Template template = this._proxyDataSet.Templates.GetViaIndex("TemplateId", publicTemplateId).SingleOrDefault((Template t) => t.IsPublished);
                    if (template == null)
                    {
                        return;
                    }

                    Template template2 = this.CreateTemplateCopy(template);
                    list.Add(template2);
                    if (targetTemplateGroupId.HasValue)
                    {
                        template2.TemplateGroup_Id = targetTemplateGroupId.GetValueOrDefault();
                    }

                    // New Sort is one past the highest in the target group, held at int.MaxValue
                    // to avoid overflow. An empty group gives 1. Example: sorts 0,3,7 give 8.
                    int num = this._proxyDataSet.Templates.GetViaIndex("TemplateGroup_Id", template2.TemplateGroup_Id).Select((Template x) => x.Sort).DefaultIfEmpty(0)
                                                .Max();
                    template2.Sort = ((num == int.MaxValue) ? int.MaxValue : (num + 1));
                    TemplateLocalize templateLocalize = null;
                    if (newName != null)
                    {
                        templateLocalize = this.SetNewName(newName, template2);
                    }

                    Guid templateGroup_Id = template.TemplateGroup_Id;
                    Guid? guid2 = targetTemplateGroupId;
                    // Only an explicit target equal to the source group marks the other localized
                    // names with "*". A null target keeps the copy in the source group unmarked.
                    if (templateGroup_Id == guid2.GetValueOrDefault() && guid2.HasValue)
                    {
                        foreach (TemplateLocalize item in template2.LocalizedText.Except(templateLocalize.WrapInArray()))
                        {
                            item.Name += "*";
                        }
                    }

                    list.ForEach(delegate (Template t)
                    {
                        this._proxyDataSet.Templates.InsertOrUpdate(t);
                    });
                }
                else
                {
                    // Moves every row sharing the TemplateId, published or not, and gives them all
                    // the same Sort. A move requires a target group; Value throws on null.
                    IEnumerable<Template> source = this._proxyDataSet.Templates.GetViaIndex("TemplateId", publicTemplateId).ToArray();
                    if (source.Any())
                    {
                        int num3 = this._proxyDataSet.Templates.GetViaIndex("TemplateGroup_Id", targetTemplateGroupId.Value).Select((Template x) => x.Sort).DefaultIfEmpty(0)
                                                    .Max();
                        int num4 = ((num3 == int.MaxValue) ? int.MaxValue : (num3 + 1));
                        foreach (Template item2 in source)
                        {
                            item2.TemplateGroup_Id = targetTemplateGroupId.Value;
                            item2.Sort = num4;
                        }

                        if (newName != null)
                        {
                            // Only the published row is renamed. Single throws when there is none
                            // or more than one.
                            Template publishedTemplate = source.Single((Template t) => t.IsPublished);
                            this.SetNewName(newName, publishedTemplate);
                        }

                        source.ForEach(delegate (Template t)
                        {
                            this._proxyDataSet.Templates.InsertOrUpdate(t);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Copies by row Id, not TemplateId. The branch keeps the source's group and Sort and gets
        /// a new TemplateId.
        /// </summary>
        public Guid BranchTemplateInternal(Guid internalTemplateId)
        {
            Guid retVal;
            using (IDisposable dis = this._proxyDataSet.CreateScope())
            {
                Template template = this._proxyDataSet.Templates.Get(internalTemplateId);
                Template template2 = this.CreateTemplateCopy(template);
                retVal = template2.Id;
                this._proxyDataSet.Templates.InsertOrUpdate(template2);
            }

            return retVal;
        }

        private TemplateLocalize SetNewName(string newName, Template targetTemplate)
        {
            TemplateLocalize templateLocalize = null;
            if (targetTemplate != null)
            {
                // Picks the text in the UI language, then in the default UI language, then any.
                // Returns null when the template has no localized text.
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
        /// Gives the copy a new row Id and a new TemplateId, so it is a separate template rather
        /// than another version of the source. Documents and relations are stored here, but the
        /// returned template row is not; the caller must InsertOrUpdate it.
        /// </summary>
        private Template CreateTemplateCopy(Template templateToCopy)
        {
            Template template = ObjectMapper.MapFrom(templateToCopy);
            template.Id = Guid.NewGuid();
            template.TemplateId = Guid.NewGuid();
            // Mapped into a new list because SetNewName and the "*" marking later change Name on
            // these entries.
            template.LocalizedText = ObjectMapper.MapManyFrom(templateToCopy.LocalizedText).ToList();
            template.SupportedLanguages = new List<int>(templateToCopy.SupportedLanguages.ToArray());
            // A new list holding the same permission objects as the source.
            template.Permissions = new List<TemplatePermission>(templateToCopy.Permissions);
            template.TagItems = ((templateToCopy.TagItems == null) ? new List<TagItem>() : templateToCopy.TagItems.ToList());
            template.DocumentStaleDate = templateToCopy.DocumentStaleDate;
            template.DocumentStaleInformation = templateToCopy.DocumentStaleInformation;
            List<TemplateDocument> list = this._proxyDataSet.TemplateDocuments.GetViaIndex("TemplateId", templateToCopy.Id).ToList();
            foreach (TemplateDocument item in list)
            {
                if (item == null)
                {
                    this.Logger.Log("CreateTemplateCopy::TemplateDocument not found!", Category.Warn, Priority.High);
                    continue;
                }

                TemplateDocument objA = ObjectMapper.MapFrom(item);
                objA.Id = Guid.NewGuid();
                objA.TemplateId = template.Id;
                // The blob is keyed by the new document Id and gets a cloned byte array, so the
                // copy does not share content with the source.
                objA.Document = new BlobReferenceChunk(objA.Id.ToString())
                {
                    Content = (byte[])item.Document.Content.Clone()
                };
                this._proxyDataSet.TemplateDocuments.InsertOrUpdate(objA);
            }

            template.DocumentFunctions = ObjectMapper.MapManyFrom(templateToCopy.DocumentFunctions).ToList();
            foreach (TemplateDocumentFunction documentFunction in template.DocumentFunctions)
            {
                documentFunction.TemplateId = template.Id;
                documentFunction.Id = Guid.NewGuid();
            }

            // Relations attached to the source are re-pointed at the copy under new Ids.
            foreach (TemplateRelation attachedTemplateRelation in this.GetAttachedTemplateRelations(templateToCopy.Id))
            {
                TemplateRelation templateRelation = ObjectMapper.MapFrom(attachedTemplateRelation);
                templateRelation.Id = Guid.NewGuid();
                templateRelation.TemplateId = template.Id;
                this._proxyDataSet.TemplateRelations.InsertOrUpdate(templateRelation);
            }

            return template;
        }

        public void AddToRecentlyUsedTemplates(Guid templateId)
        {
            AddToRecentlyUsed(_recentlyUsedTemplatesKey, templateId);
            // Raised through the WPF dispatcher, so handlers run on the UI thread after this
            // method returns. Snippets raise no event.
            Application.Current.Dispatcher.InvokeAsync(() => RecentListUpdatedEvent?.Invoke(this, EventArgs.Empty));
        }

        public void AddToRecentlyUsedSnippets(Guid snippetId)
        {
            AddToRecentlyUsed(_recentlyUsedSnippetsKey, snippetId);
        }
    }
}
