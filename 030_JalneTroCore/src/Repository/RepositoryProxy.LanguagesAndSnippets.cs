using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Ionic.Zip;
using JalneTro.Core.Classes;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Settings;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Documents.External;
using JalneTro.DocumentEngine.Documents.Outlook;
using JalneTro.DocumentEngine.Documents.Word;
using PipelineVersion = JalneTro.DocumentEngine.Pipeline.TemplatePipeline.PipelineVersion;
using JalneTro.Shared.Document.Pipeline;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Repository;
using Profile = JalneTro.Core.JalneTroService.Profile;
using Snippet = JalneTro.Core.JalneTroService.Snippet;

namespace JalneTro.Core.Repository
{
    /// <summary>
    /// Languages, template groups and the template filter, snippets, and the work a sync triggers
    /// (mail signatures, themes, template distribution).
    /// </summary>
    public partial class RepositoryProxy
    {
        #region Languages

        public ICollection<Language> Languages => _proxyDataSet.Languages.OrderBy(x => x.Sort).ToList();

        /// <summary>
        /// The user's UI language from the settings when offered, else the default UI language.
        /// </summary>
        public Language GetUILanguage()
        {
            var lcid = JalneTroSettingsProvider<JalneTroSettings>.Settings.CurrentUiLanguageId;
            return _proxyDataSet.Languages.FirstOrDefault(x => x.IsUserLanguage && x.LCID == lcid) ?? GetDefaultUiLanguage();
        }

        /// <summary>
        /// The UI language the server set as default, else the one marked as default, else the
        /// first UI language; before the first sync the current UI culture.
        /// </summary>
        public Language GetDefaultUiLanguage()
        {
            var lcid = JalneTroSettingsProvider<JalneTroSettings>.Settings.DefaultUiLanguageId;
            var languages = _proxyDataSet.Languages.Where(x => x.IsUserLanguage).OrderBy(x => x.Sort).ToList();
            return languages.FirstOrDefault(x => x.LCID == lcid)
                   ?? languages.FirstOrDefault(x => x.IsDefaultUiLanguage)
                   ?? languages.FirstOrDefault()
                   ?? new Language { LCID = CultureInfo.CurrentUICulture.LCID, IsUserLanguage = true };
        }

        /// <summary>
        /// The document language marked as default, else the first; before the first sync the
        /// current culture.
        /// </summary>
        public Language GetDefaultDocumentLanguage()
        {
            var languages = _proxyDataSet.Languages.Where(x => x.IsDocumentLanguage).OrderBy(x => x.Sort).ToList();
            return languages.FirstOrDefault(x => x.IsDefaultDocumentLanguage)
                   ?? languages.FirstOrDefault()
                   ?? new Language { LCID = CultureInfo.CurrentCulture.LCID, IsDocumentLanguage = true };
        }

        #endregion

        #region Template groups and filter

        public List<TemplateGroup> GetTemplateGroups()
        {
            return _proxyDataSet.TemplateGroups.OrderBy(x => x.Sort).ToList();
        }

        public TemplateGroup GetTemplateGroup(Guid id)
        {
            return _proxyDataSet.TemplateGroups.Get(id);
        }

        public IEnumerable<FilteredTemplate> GetFilteredPublishedTemplates(TemplateGroup templateGroup, int language, Guid profileId,
            IEnumerable<IApplication> allowedApplications, IEnumerable<TemplateState> allowedTemplateStates,
            IEnumerable<WindowsClientVisibility> allowedWindowsClientVisibilities,
            out TemplateFilterInformation filterInformation, bool includeUnsupportedDocumentLanguageTemplates)
        {
            var filtered = GetFilteredTemplatesByTemplateGroup(templateGroup, GetPublishedTemplatesOrdered(), language, profileId, allowedApplications,
                allowedTemplateStates, allowedWindowsClientVisibilities, out filterInformation);
            return includeUnsupportedDocumentLanguageTemplates ? filtered : filtered.Where(x => x.AvailableInCurrentDocumentLanguage).ToList();
        }

        /// <summary>
        /// The templates of the group (all groups for null) whose meta template belongs to an
        /// allowed application and whose state and Windows client visibility are allowed, each with
        /// the rules that decide whether a user sees it. Outside template admin mode only the
        /// templates a user sees are returned.
        /// </summary>
        public IEnumerable<FilteredTemplate> GetFilteredTemplatesByTemplateGroup(TemplateGroup templateGroup,
            IEnumerable<Template> allTemplates,
            int language,
            Guid profileId,
            IEnumerable<IApplication> allowedApplications,
            IEnumerable<TemplateState> allowedTemplateStates,
            IEnumerable<WindowsClientVisibility> allowedWindowsClientVisibilities, out TemplateFilterInformation filterInformation, bool isTemplatePicker = false)
        {
            var profile = GetProfile(profileId);
            var user = CurrentUser;
            filterInformation = new TemplateFilterInformation { CurrentProfile = profile, CurrentDocumentLanguage = language };

            var metaTemplates = allowedApplications.SelectMany(x => MetaTemplateDirectory.Instance.GetByApplication(x)).GroupBy(x => x.Id).ToDictionary(x => x.Key, x => x.First());
            var states = new HashSet<TemplateState>(allowedTemplateStates);
            var visibilities = new HashSet<WindowsClientVisibility>(allowedWindowsClientVisibilities);

            return allTemplates.Where(t => templateGroup == null || t.TemplateGroup_Id == templateGroup.Id)
                               .Where(t => metaTemplates.ContainsKey(t.MetaTemplateId))
                               .Where(t => states.Contains((TemplateState)t.TemplateState) && visibilities.Contains((WindowsClientVisibility)t.WindowsClientVisibility))
                               .Select(t => new FilteredTemplate
                               {
                                   Template = t,
                                   MetaTemplateIsVisibleForUsers = metaTemplates[t.MetaTemplateId].CanBeUsedByUser,
                                   TemplateIsNoSubTemplate = !t.IsSubDocument,
                                   AvailableInCurrentDocumentLanguage = t.SupportedLanguages.Contains(language),
                                   VisibleAccordingToWindowsClientVisiblilty = (WindowsClientVisibility)t.WindowsClientVisibility != WindowsClientVisibility.Never,
                                   TemplateStateIsReleased = t.TemplateState == (int)TemplateState.Released,
                                   VisibleForCurrentProfileOrganizationUnit = t.IsVisibleForOrganizationUnit(profile),
                                   UserHasUsingPermissions = t.UserHasUsingPermission(user)
                               })
                               .Where(x => TemplateAdminMode || x.VisibleInUserMode)
                               .OrderBy(x => x.Template.Sort)
                               .ToList();
        }

        #endregion

        #region Snippets

        /// <summary>
        /// The snippet groups, the snippets (only those with the given ids, all without ids) with
        /// their data, and the user's favourites. With removeBinaryData the data comes without
        /// content, to be loaded by LoadSnippetData.
        /// </summary>
        public SnippetContainer<SnippetData, Snippet, SnippetGroup> GetSnippetContainer(bool removeBinaryData, params Guid[] ids)
        {
            var snippets = ids.Length == 0 ? _proxyDataSet.Snippets.ToList() : ids.Select(id => _proxyDataSet.Snippets.Get(id)).Where(x => x != null).ToList();
            var snippetIds = new HashSet<Guid>(snippets.Select(x => x.Id));
            var data = _proxyDataSet.SnippetDatas.Where(x => snippetIds.Contains(x.SnippetId));
            if (removeBinaryData)
            {
                data = data.Select(CopyWithoutContent);
            }

            var user = CurrentUser;
            return new SnippetContainer<SnippetData, Snippet, SnippetGroup>(snippets, _proxyDataSet.SnippetGroups.ToList(), data.ToList(),
                _proxyDataSet.UserFavoriteSnippets.Select(x => x.SnippetId).Distinct().ToList(),
                user.IsTemplateAdmin(), user.CanAdministrateSnippets(), user.Id, new HashSet<string>(CurrentUserSIDs));
        }

        ISnippetContainer<SnippetData, Snippet, SnippetGroup> ISnippetRepository<SnippetData, Snippet, SnippetGroup>.GetSnippetContainer(params Guid[] snippetIds)
        {
            return GetSnippetContainer(false, snippetIds);
        }

        /// <summary>
        /// A copy of the row whose main blob has no content.
        /// </summary>
        private static SnippetData CopyWithoutContent(SnippetData source)
        {
            return new SnippetData
            {
                Id = source.Id,
                RowVersion = source.RowVersion,
                SnippetId = source.SnippetId,
                LCID = source.LCID,
                Type = source.Type,
                Blob = new JalneTro.Shared.Helper.BlobReference(),
                BlobContentType = source.BlobContentType,
                BlobEncoding = source.BlobEncoding,
                PreviewBlob = source.PreviewBlob,
                PreviewBlobContentType = source.PreviewBlobContentType,
                PreviewBlobEncoding = source.PreviewBlobEncoding,
                CreatedBy = source.CreatedBy,
                CreatedOnUtc = source.CreatedOnUtc,
                ModifiedBy = source.ModifiedBy,
                ModifiedOnUtc = source.ModifiedOnUtc
            };
        }

        /// <summary>
        /// The content of one snippet data row; null for an unknown id.
        /// </summary>
        public byte[] LoadSnippetData(Guid id)
        {
            return _proxyDataSet.SnippetDatas.Get(id)?.Blob?.Content;
        }

        public void Save(params Snippet[] snippets)
        {
            _proxyDataSet.Snippets.InsertOrUpdate(snippets);
            snippets.ToList().ForEach(x => WriteLogEntry(LogActionType.Update, LogObjectType.Snippet, x.Id, x.AutoTextName));
        }

        public void Save(params SnippetGroup[] groups)
        {
            _proxyDataSet.SnippetGroups.InsertOrUpdate(groups);
        }

        /// <summary>
        /// Replaces the snippet's content in the language, creating the row when the language has
        /// none yet.
        /// </summary>
        public void SaveSnippetData(Guid id, SnippetType type, int lcid, byte[] data, string contentType, string encoding)
        {
            var snippetData = _proxyDataSet.SnippetDatas.GetViaIndex("SnippetId", id).FirstOrDefault(x => x.LCID == lcid)
                              ?? new SnippetData { Id = Guid.NewGuid(), SnippetId = id, LCID = lcid, CreatedBy = CurrentUser.LoginName, CreatedOnUtc = DateTime.UtcNow };
            snippetData.Type = type.ToString();
            snippetData.Blob = new BlobReferenceChunk(snippetData.Id.ToString()) { Content = data };
            snippetData.BlobContentType = contentType;
            snippetData.BlobEncoding = encoding;
            snippetData.ModifiedBy = CurrentUser.LoginName;
            snippetData.ModifiedOnUtc = DateTime.UtcNow;
            _proxyDataSet.SnippetDatas.InsertOrUpdate(snippetData);
        }

        /// <summary>
        /// Deletes the content of the snippet in every language.
        /// </summary>
        public void ClearSnippetData(Guid id)
        {
            _proxyDataSet.SnippetDatas.Delete(_proxyDataSet.SnippetDatas.GetViaIndex("SnippetId", id).Select(x => x.Id).ToList());
        }

        /// <summary>
        /// Deletes the snippets with their content.
        /// </summary>
        public void DeleteSnippets(Guid[] ids)
        {
            using (_proxyDataSet.CreateScope())
            {
                foreach (var id in ids)
                {
                    ClearSnippetData(id);
                    _proxyDataSet.Snippets.Delete(id);
                }
            }
        }

        #endregion

        #region Work after a sync

        /// <summary>
        /// Builds the Outlook signatures from the mail templates of the default mail profile.
        /// </summary>
        public void UpdateMailSignature()
        {
            try
            {
                var lcid = GetDefaultDocumentLanguage().LCID;
                var signatures = GetCurrentMailTemplates(GetDefaultMailProfileId(), lcid).Where(x => x.IsPublished).ToList();
                OutlookSignatureDistributor.BuildAndPublishTheseSignatures(this, lcid, signatures);
            }
            catch (Exception ex)
            {
                Trace.TraceError("UpdateMailSignature failed: {0}", ex);
            }
        }

        /// <summary>
        /// Extracts the themes of every published theme template.
        /// </summary>
        public void UpdateThemes()
        {
            foreach (var template in GetPublishedTemplatesOrdered(WordThemeTemplate.ID))
            {
                try
                {
                    var zipData = GetTemplateDocument(template, BlobTypeEnum.Zip);
                    if (zipData == null)
                    {
                        continue;
                    }
                    using (var zip = ZipFile.Read(new MemoryStream(zipData)))
                    {
                        new ThemeHandler(template.TemplateId, template.GetName(), zip).ExtractJalneTroThemes();
                    }
                }
                catch (Exception ex)
                {
                    Trace.TraceError("Theme of template {0} could not be extracted: {1}", template.Id, ex);
                }
            }
        }

        public void CleanupDistributedTemplates()
        {
            CleanupOrDistributeTemplates(DocumentFunctionCommands.CleanupCommand, Guid.Empty, Guid.Empty, 0);
        }

        /// <summary>
        /// Runs the command through the document functions of every published distribution
        /// template (of one meta template when given), for the profile and document language given
        /// or the defaults.
        /// </summary>
        private void CleanupOrDistributeTemplates(string command, Guid filteredMetaTemplateId, Guid targetedProfileId, int targetedDocLcid)
        {
            var profileId = targetedProfileId == Guid.Empty ? DefaultProfileId : targetedProfileId;
            var lcid = targetedDocLcid == 0 ? GetDefaultDocumentLanguage().LCID : targetedDocLcid;
            var uiLcid = GetUILanguage().LCID;
            var templates = GetPublishedTemplatesOrdered(ExternalDistributionTemplate.ID)
                .Where(t => filteredMetaTemplateId == Guid.Empty || t.MetaTemplateId == filteredMetaTemplateId);

            foreach (var template in templates)
            {
                try
                {
                    var pipeline = new ClientSideJalneTroPipeline(this);
                    var tree = pipeline.CreateTreeFromTemplate(TemplateIds.Published(template.TemplateId), CreationMode.Published, PipelineVersion.V2);
                    var profile = new JalneTro.Shared.DocumentFunction.Profile(profileId);
                    var chain = pipeline.CreateChain(tree, profile, lcid, uiLcid, null, commands: command);
                    chain.Execute(pipeline.GetLegacyServices(tree, chain, null, IntPtr.Zero, profile, lcid, uiLcid, new Dictionary<string, bool>(), command));
                }
                catch (Exception ex)
                {
                    Trace.TraceError("{0} of template {1} failed: {2}", command, template.Id, ex);
                }
            }
        }

        #endregion
    }
}
